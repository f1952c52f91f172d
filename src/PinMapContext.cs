using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
   /// <summary>
   /// Defines an opaque object that is used to access PinMap information.
   /// </summary>
   public partial class PinMapContext : IPinMapContext
   {
      /// <summary>
      /// All context data lives in State, which lets narrowed contexts be built from it without
      /// going back to the creation arguments.
      /// </summary>
      internal PinMapContextState State { get; private set; }

      /// <summary>
      /// Creates a context from the pin map file that the arguments' DigitalPatternProjectFiles
      /// name as the active pin map.
      /// </summary>
      /// <param name="creationArguments">The sites, pins, relays and collaborators of the context.</param>
      /// <exception cref="PinMapException">The pin map file is missing or not valid.</exception>
      public static IPinMapContext CreatePinMapContext(PinMapContextCreationArguments creationArguments)
      {
         string path = creationArguments.DigitalPatternProjectFiles?.ActivePinMapFilePath;
         try
         {
            return new PinMapContext(new ChannelMap(path), creationArguments);
         }
         catch (System.IO.FileNotFoundException exception)
         {
            throw new PinMapException($"{exception.Message} {path}", exception);
         }
      }

      internal PinMapContext(ChannelMap channelMap, PinMapContextCreationArguments creationArguments)
      {
         Initialize(
            channelMap, 
            creationArguments.SiteNumbers, 
            creationArguments.PinNames, 
            creationArguments.RelayNames, 
            creationArguments.MeasurementPublisher,
            creationArguments.Specs, 
            creationArguments.DigitalPatternProjectFiles, 
            creationArguments.OfflineMode,
            creationArguments.ExecutingCodeModuleInLabViewDevelopmentSystem,
            creationArguments.ErrorMessageInformation);
      }

      /// <summary>
      /// Builds a narrowed context that reuses every setting of an existing state and replaces only
      /// the site list. The channel map is passed on as-is, so site and global data dictionaries
      /// are shared between parent and child contexts.
      /// </summary>
      private PinMapContext(PinMapContextState state, System.Collections.Generic.IEnumerable<int> siteNumbers)
      {
         Initialize(state.ChannelMap, 
            siteNumbers, 
            state.PinNames, 
            state.RelayNames, 
            state.MeasurementPublisher,
            state.Specs, 
            state.DigitalPatternProjectFiles, 
            state.OfflineMode,
            state.ExecutingCodeModuleInLabViewDevelopmentSystem,
            state.ErrorMessageInformation);
      }

      private void Initialize(
         ChannelMap channelMap, 
         System.Collections.Generic.IEnumerable<int> siteNumbers, 
         System.Collections.Generic.IEnumerable<string> pinNames, 
         System.Collections.Generic.IEnumerable<string> relayNames,
         MeasurementPublisherBase measurementPublisher,
         SpecsAccessorBase specs, 
         DigitalPatternProjectFilesBase digitalPatternProjectFiles, 
         bool offlineMode,
         bool executingCodeModuleInLabViewDevelopmentSystem,
         PinMapErrorMessageInformation errorMessageInformation)
      {
         // The site numbers are materialized once so the debug check and the site lookup below
         // read the same sequence. A null input stays null, and that means the context covers
         // every site in the channel map.
         var siteNumberList = siteNumbers?.ToList();
         // This is a deferred query, so GetSite runs for each number only when State enumerates
         // the sites, not here.
         System.Collections.Generic.IEnumerable<Site> sites = siteNumberList?.Select(channelMap.GetSite);

         // The verification only runs in DEBUG builds.
         VerifySiteNumbersInChannelMap(channelMap, siteNumberList);

         // Each optional collaborator that arrives as null is replaced by an empty default or by
         // the full channel-map list. Because of this, members of State never need null checks
         // later in this class.
         this.State = new PinMapContextState(
            channelMap: channelMap,
            sites: sites ?? channelMap.Sites,
            pinNames: pinNames ?? channelMap.PinNames,
            relayNames: relayNames ?? channelMap.RelayNames, 
            measurementPublisher: measurementPublisher ?? new EmptyMeasurementPublisher(),
            specs: specs ?? new EmptySpecsAccessor(), 
            digitalPatternProjectFiles: digitalPatternProjectFiles ?? new EmptyDigitalPatternProjectFiles(),
            offlineMode: offlineMode,
            executingCodeModuleInLabViewDevelopmentSystem: executingCodeModuleInLabViewDevelopmentSystem,
            errorMessageInformation: errorMessageInformation ?? new PinMapErrorMessageInformation());
         // The alarms interface is taken from the channel map, so narrowed contexts share it with
         // their parent.
         AlarmsInterface = channelMap.AlarmsInterface;
      }

      [System.Diagnostics.Conditional("DEBUG")]
      private static void VerifySiteNumbersInChannelMap(ChannelMap channelMap, System.Collections.Generic.List<int> siteNumbers)
      {
         if (siteNumbers != null)
         {
            _ = siteNumbers.Where(siteNumber => channelMap.GetSite(siteNumber) == null).ToList();
         }
      }

      private IPinMapContext CreatePinMapContextWithSites(System.Collections.Generic.IEnumerable<int> siteNumbers)
      {
         return new PinMapContext(State, siteNumbers);
      }

      internal IPinMapContext CreatePinMapContextWithSite(int siteNumber)
      {
         // Wraps the number in a one-element array so it goes through the same construction path
         // as multi-site contexts.
         return CreatePinMapContextWithSites(new[] {siteNumber});
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIDCPowerDotNetSessions
      {
         get { return State.ChannelMap.NIDCPowerDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIRfsaDotNetSessions
      {
         get { return State.ChannelMap.NIRfsaDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIRfsgDotNetSessions
      {
         get { return State.ChannelMap.NIRfsgDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIDigitalPatternDotNetSessions
      {
         get { return State.ChannelMap.NIDigitalPatternDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIRfmxDotNetSessions
      {
         get { return State.ChannelMap.NIRfmxDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIRfpmDotNetSessions
      {
         get { return State.ChannelMap.NIRfpmDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIDmmDotNetSessions
      {
         get { return State.ChannelMap.NIDmmDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIScopeDotNetSessions
      {
         get { return State.ChannelMap.NIScopeDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value
      /// in the dictionary is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIFGenDotNetSessions
      {
         get { return State.ChannelMap.NIFGenDotNetSessions; }
      }

      /// <summary>
      /// Returns a dictionary in which the key is the session value and the value in the dictionary
      /// is an instance of Ivi.Driver.IIviSession.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
      public System.Collections.Generic.IDictionary<ulong, object> NIRelayDriverDotNetSessions => State.ChannelMap.NIRelayDriverDotNetSessions;

      /// <inheritdoc />
      public IAlarmsInterface AlarmsInterface { get; private set; }

      /// <inheritdoc />
      public bool IsInOfflineMode => State.OfflineMode;

      /// <summary>
      /// Throws a PinMapException exception.  This can be called from TestStand code modules.
      /// </summary>
      /// <param name="errorCode">The error code to be associated with the exception.</param>
      /// <param name="parameters">The list of parameters to be inserted in
      /// place of the placeholders in the error message format string.</param>
      /// <remarks>
      /// For all other error codes the generic error message with the error code and parameters
      /// replaced into it is presented.
      /// </remarks>
      public void ReportError(PinMapErrorCode errorCode, params string[] parameters)
      {
         string messageFormat;
         switch (errorCode)
         {
            case PinMapErrorCode.HistoryRamPinNamesArrayInconsistent:
               messageFormat = Properties.ErrorMessages.HistoryRamPinNamesArrayInconsistent;
               break;
            default:
               messageFormat = Properties.ErrorMessages.GeneralErrorMessage;
               break;
         }
          // The parameters fill the placeholders of the chosen format string. If there are fewer
          // parameters than the format expects, string.Format throws FormatException instead of
          // PinMapException.
          throw new PinMapException(string.Format(messageFormat, parameters));
      }

      #region API for use by modules

      /// <summary>
      /// Returns a IPinMapContext object for each site in the context.
      /// </summary>
      /// <returns>
      /// An array of IPinMapContext objects and
      /// each object has an individual site site in SiteNumbers.
      /// </returns>
      public IPinMapContext[] GetSitePinMapContexts()
      {
         // Each child context shares this context's state and channel map, so site data written
         // through a child is visible here too.
         return State.SiteNumbers.Select(CreatePinMapContextWithSite).ToArray();
      }

      /// <summary>
      /// Returns a IPinMapContext object for the specified sites.
      /// </summary>
      /// <param name="siteNumbers">An array of site numbers.</param>
      /// <returns>
      /// One IPinMapContext object that holds the specified sites.
      /// </returns>
      public IPinMapContext GetPinMapContextWithSites(int[] siteNumbers)
      {
         // The HashSet drops duplicates, so a request for {1, 1} yields a one-site context.
         var contextSiteNumberSet = new System.Collections.Generic.HashSet<int>(siteNumbers);
         // Known sites are taken from this context's Sites, not the whole channel map, so a
         // narrowed context can only be narrowed further. For example, if this context holds {0,
         // 1} and the request is {1, 3}, the unknown set is {3} and the call throws.
         var allSiteNumberSet = new System.Collections.Generic.HashSet<int>(State.Sites.Select(site => site.SiteNumber));
         var unknownSiteNumbers = contextSiteNumberSet.Except(allSiteNumberSet).ToArray();

         // Verify the supplied sites are known by the ChannelMap
         if (unknownSiteNumbers.Length > 0)
         {
            // The message wording depends on the count. One unknown site uses the singular
            // message, and several are joined with ", ", as in "3, 5".
            throw new PinMapArgumentException(
                string.Format(unknownSiteNumbers.Length == 1
                    ? Properties.ErrorMessages.SiteNotInContextErrorMessage
                    : Properties.ErrorMessages.SitesNotInContextErrorMessage,
                    String.Join(", ", unknownSiteNumbers)), nameof(siteNumbers));
         }

         // The set is passed, not the array, so the new context's site order follows the set's
         // enumeration order rather than the caller's argument order.
         return CreatePinMapContextWithSites(contextSiteNumberSet);
      }

      /// <summary>Returns the value of the specified spec.</summary>
      /// <param name="namespacedSymbol">The fully specified spec you are interested in.</param>
      /// <returns>The value of the specified spec.</returns>
      /// <remarks>
      /// Throws a PinMapException if there is some error reading the Spec value.
      /// </remarks>
      public double GetSpecValue(string namespacedSymbol)
      {
         // We want to throw a PinMapArgumentException with the correct parameter name ('namespacedSymbol').
         // If we forwarded this parameter to GetSpecValues the parameter name in the exception would incorrectly be 'namespacedSymbols'.
         if (namespacedSymbol == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(namespacedSymbol));
         }

         // GetSpecValues returns one value per symbol, so a single symbol always yields exactly
         // one element.
         return GetSpecValues(namespacedSymbol)[0];
      }

      /// <summary>
      /// Returns the value of the specified spec in double or an exception if the spec value is not found.
      /// </summary>
      /// <param name="namespacedSymbols">The name or full name of the spec in the PinMap specfile that use to read its value.</param>
      /// <returns>
      /// The value of the specified spec.
      /// </returns>
      public double[] GetSpecValues(params string[] namespacedSymbols)
      {
         if (namespacedSymbols == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(namespacedSymbols));
         }

         var specsValues = new double[namespacedSymbols.Length];
         for (var i = 0; i < namespacedSymbols.Length; i++)
         {
            // Values keep the order of the symbols. When no specs were supplied, the reader is the
            // empty accessor installed in Initialize.
            specsValues[i] = State.Specs.GetSpecsValue(namespacedSymbols[i]);
         }

         return specsValues;
      }

      /// <summary>
      /// Returns the site data of any type.
      /// </summary>
      /// <param name="dataId">String ID for the values.</param>
      /// <returns>The object data.</returns>
      public object [] GetSiteData(string dataId)
      {
         return GetSiteData<object>(dataId);
      }

      /// <summary>
      /// Returns the site data in an array indexed by Sites.
      /// </summary>
      /// <typeparam name="T">The type of the data.</typeparam>
      /// <param name="dataId">String ID for the values.</param>
      public T[] GetSiteData<T>(string dataId)
      {
         if (dataId == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(dataId));
         }

         var dictionary = State.ChannelMap.SiteDataDictionary;
         // Needs to be locked because we are using a plain dictionary instead of a concurrent dictionary
         // so that we can easily serialize it.
         lock (dictionary)
         {
            if (!dictionary.TryGetValue(dataId, out var data))
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.DataIdNotFound, dataId), nameof(dataId));
            }

            var i = 0;
            // The result is indexed by this context's site order, while the stored array is
            // indexed by the channel map's SitesInOrder. For example, with channel-map sites 0 to
            // 3 and a context holding sites 2 and 3, stored slots 2 and 3 become result slots 0
            // and 1.
            var requestedSiteData = new T[Sites.Count];
            foreach (var site in Sites)
            {
               var siteIndex = GetIndexOfSiteInSitesList(site);
               // A null slot means no value was ever stored for that site, for example after a
               // context-length write from a different subset of sites. Reading it throws rather
               // than returning a default.
               if (data[siteIndex] == null)
               {
                  throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.DataIdNotFoundForEverySiteInContext, dataId, site.SiteNumber), nameof(dataId));
               }
               try
               {
                  // This is an unboxing cast, so a stored int requested as double throws
                  // InvalidCastException even though the value is numerically convertible. That
                  // case is reported as a type mismatch.
                  requestedSiteData[i] = (T)data[siteIndex];
               }
               catch (System.InvalidCastException)
               {
                  throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.StoredDataTypeMismatch, data[siteIndex].GetType(), typeof(T)), @"T");
               }

               ++i;
            }
            return requestedSiteData;
         }
      }

      /// <summary>
      /// This function saves site data of any type.
      /// </summary>
      /// <param name="dataId">The id for the data.</param>
      /// <param name="data">The site data container containing the data values in an object array.</param>
      public void SetSiteData(string dataId, object[] data)
      {
         SetSiteData<object>(dataId, data);
      }

      /// <summary>
      /// This function saves site data of any type.
      /// </summary>
      /// <param name="dataId">The id for the data.  Collisions will be overwritten or throw InvalidOperationException.</param>
      /// <param name="data">The site data container containing the data values in a two-dimensional object array.</param>
      public void SetSiteData(string dataId, object[,] data)
      {
         // Each first-dimension row becomes one per-site entry. A 3x2 array becomes 3 entries,
         // each holding its 2 values as an object[]. The row count must therefore match the
         // context or channel-map site count, as for the one-dimensional overloads.
         var convertedData = new object[data.GetLength(0)][];
         for (var i = 0; i < data.GetLength(0); i++)
         {
            convertedData[i] = GetRowFrom2DSiteData(data, i);
         }

         // The jagged array is stored through the generic overload, so each stored site value is a
         // whole row array, not a single element.
         SetSiteData(dataId, convertedData);
      }

      private static object[] GetRowFrom2DSiteData(object[,] data, int rowIndex)
      {
         return Enumerable.Range(0, data.GetLength(1)).Select(columnIndex => data[rowIndex, columnIndex]).ToArray();
      }

      /// <summary>
      /// This function saves site data of any type.
      /// </summary>
      /// <typeparam name="T">The type of the data.</typeparam>
      /// <param name="dataId">The id for the data.</param>
      /// <param name="data">The site data container containing the data values in an array that
      /// may either be the same length of the active sites or the number of configured sites in the PinMap.
      /// If the array length is the active sites, the values are saved to the active sites.
      /// If the array length is the number of sites in the PinMap, the values are saved to the active
      /// sites in the context and the values for inactive sites are preserved.
      /// If the array parameter is null or of length zero, the dataId entry is removed from the the Site Data Container.</param>
      /// <exception cref="System.Xml.XmlException">The values contained in the array could not be serialized.</exception>
      public void SetSiteData<T>(string dataId, T[] data)
      {
         if (dataId == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(dataId));
         }

         var dictionary = State.ChannelMap.SiteDataDictionary;
         // Needs to be locked because we are using a plain dictionary instead of a concurrent dictionary
         // so that we can easily serialize it.
         lock (dictionary)
         {
            // A null or empty array deletes the entry for every site, not just the sites in this
            // context.
            if (data == null || data.Length == 0)
            {
               dictionary.Remove(dataId);
               return;
            }

            // This check must stay ahead of the full-length check. When the context holds every
            // site, both lengths are equal, and this branch remaps values through SitesInOrder
            // instead of storing the caller's order unchanged.
            if (data.Length == Sites.Count)
            {
               if (!dictionary.TryGetValue(dataId, out var containedData))
               {
                  // A new entry is always sized to the whole channel map. Sites outside this
                  // context keep null slots until some other context writes them.
                  containedData = new object[State.ChannelMap.Sites.Count];
               }

               var i = 0;
               foreach (var site in Sites)
               {
                  var siteIndex = GetIndexOfSiteInSitesList(site);
                  // Entries already stored for sites outside this context are left untouched. Only
                  // this context's slots are overwritten.
                  containedData[siteIndex] = data[i];
                  ++i;
               }

               dictionary[dataId] = containedData;
               return;
            }
            if (data.Length == State.ChannelMap.Sites.Count)
            {
               // An object[] is stored by reference, not copied, so later changes the caller makes
               // to that array are visible to every reader of this dataId.
               if (data is object[] objectData)
               {
                  dictionary[dataId] = objectData;
               }
               else
               {
                  // Value-type elements are boxed one by one into a new object[], so the stored
                  // data is a copy in this branch.
                  dictionary[dataId] = System.Array.ConvertAll(data, x => (object)x);
               }

               return;
            }

            // Any length other than the context site count or the channel-map site count is
            // rejected. For example, with 4 map sites and 2 context sites, a length of 3 throws.
            throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.WrongDataArrayLength, data.Length, State.ChannelMap.Sites.Count, Sites.Count), nameof(data));
         }
      }

      private int GetIndexOfSiteInSitesList(Site site)
      {
         // This is a linear search over the channel map's ordered site list, so the position is
         // the channel-map index, not the index within this context. A site missing from that list
         // gives -1.
         return State.ChannelMap.State.SitesInOrder.IndexOf(site);
      }

      /// <summary>
      /// Returns the global data of any type.
      /// </summary>
      /// <param name="dataId">The id for the data.</param>
      /// <returns>The the global data of any type that was saved into the context.</returns>
      public object GetGlobalData(string dataId)
      {
         if (dataId == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(dataId));
         }

         if (State.ChannelMap.GlobalDataDictionary.TryGetValue(dataId, out var data))
         {
            return data;
         }

         throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.DataIdNotFound, dataId), nameof(dataId));
      }

      /// <summary>
      /// Returns the global data of any type.
      /// </summary>
      /// <typeparam name="T">The type of the data.</typeparam>
      /// <param name="dataId">The id for the data.</param>
      /// <returns>The the global data of the specified type that was saved into the context.</returns>
      public T GetGlobalData<T>(string dataId)
      {
         var data = GetGlobalData(dataId);
         try
         {
            // This is also an unboxing cast, so the stored runtime type must match T exactly for
            // value types.
            return (T)data;
         }
         catch (System.InvalidCastException)
         {
            throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.StoredDataTypeMismatch, data.GetType(), typeof(T)), @"T");
         }
      }

      /// <summary>
      /// This function saves global data of any type.
      /// </summary>
      /// <param name="dataId">The id for the data.</param>
      /// <param name="data">The data value or object.</param>
      public void SetGlobalData(string dataId, object data)
      {
         if (dataId == null)
         {
            throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(dataId));
         }

         var dictionary = State.ChannelMap.GlobalDataDictionary;
         // Storing null is treated as deletion, so a stored global value is never null. This is
         // why GetGlobalData<T> can call GetType on the value it retrieves.
         if (data == null)
         {
            // do not check return value since it doesn't matter whether ID is not in dictionary; having no data is equivalent
            dictionary.TryRemove(dataId, out _);
         }
         else
         {
            dictionary[dataId] = data;
         }
      }

      /// <summary>
      /// This function returns whether data stored with the specified id exists for all sites.
      /// </summary>
      /// <param name="dataId">The id for the data.</param>
      public bool SiteDataExists(string dataId)
      {
         if (dataId == null)
         {
            // A null id reports false here, unlike the getters and setters, which throw for a null
            // id.
            return false;
         }

         var dictionary = State.ChannelMap.SiteDataDictionary;
         // Needs to be locked because we are using a plain dictionary instead of a concurrent dictionary
         // so that we can easily serialize it.
         object[] data;
         // The lock covers only the lookup. The per-site checks below read the retrieved array
         // after the lock is released.
         lock (dictionary)
         {
            if (!dictionary.TryGetValue(dataId, out data)) 
            {
               return false;
            }
         }

         foreach (var site in Sites)
         {
            var siteIndex = GetIndexOfSiteInSitesList(site);
            // A missing value for any site in this context throws rather than returning false.
            // False is returned only when the dataId is absent entirely or is null.
            if (data[siteIndex] == null)
            {
               throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.DataIdNotFoundForEverySiteInContext, dataId, site.SiteNumber), nameof(dataId));
            }
         }

         return true;
      }

      /// <summary>
      /// This function returns whether global data stored with the specified ID exists.
      /// </summary>
      /// <param name="dataId">The id for the data.</param>
      public bool GlobalDataExists(string dataId)
      {
         if (dataId == null)
         {
            return false;
         }

         return State.ChannelMap.GlobalDataDictionary.ContainsKey(dataId);
      }

      /// <summary>
      /// Takes a snapshot of the sessions, alarm registrations, global data and site data of this
      /// context's pin map, to be applied to a context created again from the same pin map.
      /// </summary>
      public ChannelMapRuntimeState GetRuntimeState()
      {
         return new ChannelMapRuntimeState(State.ChannelMap);
      }

      /// <summary>
      /// Puts back the sessions of a snapshot taken with <see cref="GetRuntimeState"/>, then its
      /// global and site data.
      /// </summary>
      /// <param name="runtimeState">A snapshot of a context created from the same pin map.</param>
      public void ApplyRuntimeState(ChannelMapRuntimeState runtimeState)
      {
         var channelMap = State.ChannelMap;
         foreach (var mapping in runtimeState.GetAllInstrumentSessionMappings)
         {
            mapping.ApplyToChannelMap(channelMap);
         }

         foreach (var globalData in runtimeState.GlobalDataDictionary)
         {
            channelMap.GlobalDataDictionary[globalData.Key] = globalData.Value;
         }

         lock (channelMap.SiteDataDictionary)
         {
            foreach (var siteData in runtimeState.SiteDataDictionary)
            {
               channelMap.SiteDataDictionary[siteData.Key] = siteData.Value;
            }
         }
      }

      /// <summary>
      /// This function returns the pin names that connect to an instrument type and support a
      /// functional capability out of the provided pin names. The creation of the channel in the instrumentTypeId
      /// must also set the capabilities correctly. Also this is not an efficient operation because
      /// the pin names have to be looked up in the PinMapContext and the instrumentTypeId class information
      /// has to be looked up. Only pass in the pin names you need in the classification.
      /// </summary>
      /// <param name="pins">The pin names or MultiPin names to classify</param>
      /// <param name="instrumentTypeId">The full name of the instrument type id.</param>
      /// <param name="capability">The capability of the pin.</param>
      /// <returns>The pin names that match the criteria.</returns>
      public string[] FilterPinsByInstrumentType(
         string[] pins, 
         string instrumentTypeId, 
         string capability)
      {
         // Pin groups are expanded to individual pin names first, so the filter always works on
         // single pins.
         pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins, true);
         // When both criteria are empty, every pin would match anyway, so the expanded list is
         // returned without any per-site lookups.
         if (string.IsNullOrEmpty(instrumentTypeId) && string.IsNullOrEmpty(capability))
         {
            return pins;
         }
         return pins.Where(pinName=> PinMatchesInstrumentAndCapability(pinName, instrumentTypeId, capability)).ToArray();
      }

      internal bool PinMatchesInstrumentAndCapability(
         string pinName, 
         string instrumentTypeId, 
         string capability = null)
      {
         // A pin must match on every site in the context. On each site, any one of its pins is
         // enough. With no sites, All returns true, so every pin passes.
         return Sites.All(site =>
            site.GetPins(pinName).Any(pin => MatchesInstrumentAndCapability(pin, instrumentTypeId, capability)));
      }

      /// <summary>
      /// This function returns the DUT and system pin names that matches the specified instrument type and capability for
      /// all sites in a context. Also this is not an efficient operation because the pin names have
      /// to be looked up in the PinMapContext and the instrumentTypeId class information has to be looked up.
      /// </summary>
      /// <param name="instrumentTypeId">The Full name of the instrument type.</param>
      /// <param name="capability">The capability of the pin.</param>
      /// <param name="dutPinNames">The DUT pin names that match the criteria.</param>
      /// <param name="systemPinNames">The system pin names that match the criteria.</param>
      public void GetPinNames(string instrumentTypeId, string capability, out string[] dutPinNames, out string[] systemPinNames)
      {
         ClassifyPins(State.PinNames, out List<string> dutNames, out List<string> sysNames);
         // Unlike FilterPinsByInstrumentType, an empty context yields empty results here rather
         // than every name.
         if (Sites.Count <= 0)
         {
            dutPinNames = new string[0];
            systemPinNames = new string[0];
            return;
         }

         var foundDutPinNames = new System.Collections.Generic.List<string>();
         foreach (var pinName in dutNames)
         {
            var foundMatch = true;
            foreach (var site in Sites)
            {
               // One DUT pin name can resolve to several pins on a site. The name is kept when at
               // least one of them matches on each site.
               if (!site.GetDUTPins(pinName).Any(pin => MatchesInstrumentAndCapability(pin, instrumentTypeId, capability)))
               {
                  foundMatch = false;
                  break;
               }
            }
            if (foundMatch)
            {
               foundDutPinNames.Add(pinName);
            }
         }

         var foundSystemPinNames = new System.Collections.Generic.List<string>();
         foreach (var pinName in sysNames)
         {
            var foundMatch = true;
            foreach (var site in Sites)
            {
               // A system pin resolves to a single pin per site, so it is tested directly.
               if (!MatchesInstrumentAndCapability(site.GetSystemPin(pinName), instrumentTypeId, capability))
               {
                  foundMatch = false;
                  break;
               }
            }
            if (foundMatch)
            {
               foundSystemPinNames.Add(pinName);
            }
         }

         dutPinNames = foundDutPinNames.ToArray();
         systemPinNames = foundSystemPinNames.ToArray();
      }

      // Helper function to check if a DUT pin or System pin have associated instrument and the correct capability
      private static bool MatchesInstrumentAndCapability(Pin pin, string instrumentTypeId, string capability)
      {
         // An empty instrumentTypeId or capability acts as a wildcard for that criterion. A pin
         // with no channel never matches, even when both criteria are empty.
         if (pin.Channel != null && (pin.Channel.ChannelGroup.SupportsTypeId(instrumentTypeId)
            || string.IsNullOrEmpty(instrumentTypeId)))
         {
            return (pin.Channel.HasCapability(capability) || string.IsNullOrEmpty(capability));
         }
         return false;
      }

      /// <summary>
      /// This function returns the SiteRelay and SystemRelay names that are defined for all sites in a context.
      /// Also this is not an efficient operation because the relay names have
      /// to be looked up in the PinMapContext.
      /// </summary>
      /// <param name="siteRelayNames">The Site Relay names.</param>
      /// <param name="systemRelayNames">The System Relay names.</param>
      public void GetRelayNames(out string[] siteRelayNames, out string[] systemRelayNames)
      {
         ClassifyRelays(State.RelayNames, out List<string> siteNames, out List<string> systemNames);
         if (Sites.Count <= 0)
         {
            siteRelayNames = new string[0];
            systemRelayNames = new string[0];
            return;
         }

         var foundSiteRelayNames = new System.Collections.Generic.List<string>();
         foreach (var siteRelayName in siteNames)
         {
            // A relay name is reported only if it has a channel on every site in the context.
            if (Sites.Select(site => site.GetSiteRelay(siteRelayName).Channel).All(channel => channel != null))
            {
               foundSiteRelayNames.Add(siteRelayName);
            }
         }

         var foundSystemRelayNames = new System.Collections.Generic.List<string>();
         foreach (var systemRelayName in systemNames)
         {
            if (Sites.Select(site => site.GetSystemRelay(systemRelayName).Channel).All(channel => channel != null))
            {
               foundSystemRelayNames.Add(systemRelayName);
            }
         }

         siteRelayNames = foundSiteRelayNames.ToArray();
         systemRelayNames = foundSystemRelayNames.ToArray();
      }

      /// <summary>
      /// This function returns RelayNames that are in the specified RelayNamespace and RelayGroup.
      /// </summary>
      /// <param name="relayGroups">
      /// The relay namespace and relay group to get the relay names for.
      /// If the RelayNames does not exist, an empty string array is returned.
      /// </param>
      /// <returns>All the relay names that are in the specified RelayNamespace and RelayGroup.</returns>
      public string[] GetRelaysInRelayGroups(string[] relayGroups)
      {
         return ValidateAndExpandRelayNames(relayGroups, nameof(relayGroups), ValidRelayTypes.AllRelays);
      }

      /// <summary>
      /// Given a relay configuration name, separates relays in open and closed states and provides this
      /// data in the form of arrays that contain open and closed sessions, relay names for open and closed
      /// relays, and relay actions to close or open the relay.  A relay that should be opened gets a NISwitchRelayAction
      /// value of 0. A relay that should be closed gets a NISwitchRelayAction value of 1. Always returns four non-null arrays.
      /// </summary>
      /// <param name="configurationName">Name of relay configuration.</param>
      /// <param name="sessionsForRelaysInOpenState">An array containing the session id corresponding to each relay that should be opened. The
      /// array order matches that of the next two arrays.</param>
      /// <param name="niSwitchRelayNamesForRelaysInOpenState">An array containing the relay name for each relay that should be opened.</param>
      /// <param name="sessionsForRelaysInClosedState">An array containing the session id corresponding to each relay that should be closed. The
      /// array order matches that of the next two arrays.</param>
      /// <param name="niSwitchRelayNamesForRelaysInClosedState">An array containing the relay name for each relay that should be closed. </param>
      public void GetRelayDriverSessionsFromRelayConfiguration(
         string configurationName,
         out ulong[] sessionsForRelaysInOpenState,
         out string[] niSwitchRelayNamesForRelaysInOpenState,
         out ulong[] sessionsForRelaysInClosedState,
         out string[] niSwitchRelayNamesForRelaysInClosedState)
      {
         // The relay names and actions are built from the same RelayPositions sequence, so element
         // i of each array describes the same relay.
         ValidateAndGetRelayConfiguration(configurationName, out var relayConfiguration);
         GetRelayDriverSessionsFromRelays(
            relayNames: relayConfiguration.RelayPositions.Select(x => x.Relay).ToArray(),
            switchRelayActions: relayConfiguration.RelayPositions.Select(x => RelayStateToSwitchRelayAction(x.State)).ToArray(),
            sessionsForRelaysInOpenState: out sessionsForRelaysInOpenState,
            niSwitchRelayNamesForRelaysInOpenState: out niSwitchRelayNamesForRelaysInOpenState,
            sessionsForRelaysInClosedState: out sessionsForRelaysInClosedState,
            niSwitchRelayNamesForRelaysInClosedState: out niSwitchRelayNamesForRelaysInClosedState);
      }

      /// <summary>
      /// This function returns the relay driver session containing the specified relays and the int array containing
      /// NISwitchRelayAction enum members corresponding to the open or close action of each specified relay
      /// The relay AI is the second one that is need in an NISwitchs session for opening and closing two AI on the
      /// same switch. There can be only one NISwitchs session per switch.
      /// </summary>
      /// <param name="relayNames">An array containing the relay names to place in the relay action AI. Must be the same length as the next two arrays.</param>
      /// <param name="switchRelayActionsAsIntegerArray">This int array is actually an array of the members in the NISwitchRelayAction enum.
      ///  If null, all relays in the pin map are opened</param>
      /// <param name="sessionsForRelaysInOpenState">An array containing the session id corresponding to each relay that should be opened. The
      /// array order matches that of the next two arrays.</param>
      /// <param name="niSwitchRelayNamesForRelaysInOpenState">An array containing the relay name for each relay that should be opened.</param>
      /// <param name="sessionsForRelaysInClosedState">An array containing the session id corresponding to each relay that should be closed. The
      /// array order matches that of the next two arrays.</param>
      /// <param name="niSwitchRelayNamesForRelaysInClosedState">An array containing the relay name for each relay that should be closed. </param>
      public void GetRelayDriverSessionsFromRelays(
         string[] relayNames,
         int[] switchRelayActionsAsIntegerArray, 
         out ulong[] sessionsForRelaysInOpenState,
         out string[] niSwitchRelayNamesForRelaysInOpenState,
         out ulong[] sessionsForRelaysInClosedState,
         out string[] niSwitchRelayNamesForRelaysInClosedState)
      {
         // A null action array is passed on as null rather than being converted. The integers are
         // cast to NISwitchRelayAction without range checks.
         var switchRelayActions = switchRelayActionsAsIntegerArray == null
             ? null
             : System.Array.ConvertAll(switchRelayActionsAsIntegerArray, x => (NISwitchRelayAction)x);
         GetRelayDriverSessionsFromRelays(relayNames, switchRelayActions, out sessionsForRelaysInOpenState, out niSwitchRelayNamesForRelaysInOpenState, out sessionsForRelaysInClosedState, out niSwitchRelayNamesForRelaysInClosedState);
      }

      // Report unsupported capability error
      /// <summary>
      /// This function throws a PinMapException stating that the capability you are trying to use is not found.  This is
      /// not an efficient operation so it should be considered an error.
      /// </summary>
      /// <param name="capability">The missing capability.</param>
      public void ReportUnsupportedCapability(string capability)
      {
         // This always throws. The capability name is inserted into the message.
         throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.CapabilityNotSupportedMessage, capability), nameof(capability));
      }

      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a one dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">An array of data. The length of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public double[] ExtractPinData(string instrumentTypeId, double[] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor1DSourceData<double>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a one dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">An array of data. The length of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public bool[] ExtractPinData(string instrumentTypeId, bool[] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor1DSourceData<bool>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }
      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a jagged array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A jagged array of data. The length of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public double[] ExtractPinData(string instrumentTypeId, double[][] data, string[] pins, string pin)
      {
         return new PinDataExtractorForJaggedSourceData<double>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a jagged array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A jagged array of data. The length of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public bool[] ExtractPinData(string instrumentTypeId, bool[][] data, string[] pins, string pin)
      {
         return new PinDataExtractorForJaggedSourceData<bool>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a two dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public double[] ExtractPinData(string instrumentTypeId, double[,] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor2DSourceData<double>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single pin from a set of data for
      /// multiple pins listed in a two dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <param name="pin">The pin for which you want to extract data.</param>
      /// <exception cref="PinMapException"><c>ExtractPinData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, such as <paramref name="pin"/> not being found
      /// in any of the sites in the currently instantiated PinMap, or if the parameters are invalid.</exception>
      /// <returns>The data for the specified pin converted per the passed in data conversion lookup table.</returns>
      public bool[] ExtractPinData(string instrumentTypeId, bool[,] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor2DSourceData<bool>(instrumentTypeId, this, data, pins, pin).ExtractPinData();
      }
      
      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The result is a two dimensional array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteData2D()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public double[,] PerInstrumentToPerSiteData2D(string instrumentTypeId, double[] data, string[] pins)
      {
         // A null pin asks the extractor for every pin rather than a single pin.
         return new PinDataExtractorFor1DSourceData<double>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The result is a two dimensional array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteData2D()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public bool[,] PerInstrumentToPerSiteData2D(string instrumentTypeId, bool[] data, string[] pins)
      {
         return new PinDataExtractorFor1DSourceData<bool>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The result is a jagged array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array.  The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <typeparam name="T">The return type of the method <c>PerInstrumentToPerSiteDataJagged()</c> is the
      /// same type as the input data. </typeparam>
      /// <returns>The converted per site data as a jagged array.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteDataJagged()</c> throws a PinMapException
      /// if the method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public T[][] PerInstrumentToPerSiteDataJagged<T>(string instrumentTypeId, T[] data, string[] pins)
      {
         return new PinDataExtractorFor1DSourceData<T>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinDataJagged();
      }

      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The return result is a jagged array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A jagged array of data. The length of the jagged array should match the
      /// number of	total pins as specified by the length of the pin array The individual arrays of data
      /// need not be the same length.  The jagged data array must not contain duplicate entries.</param>
      /// <param name="pins">An array of pin names is listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <typeparam name="T">The return type of the method <c>PerInstrumentToPerSiteData()</c> is the same
      /// type as the input data. </typeparam>
      /// <returns>The converted per site data as a jagged array.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteData()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public T[][] PerInstrumentToPerSiteData<T>(string instrumentTypeId, T[][] data, string[] pins)
      {
         return new PinDataExtractorForJaggedSourceData<T>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinDataJagged();
      }

      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The result is a two dimensional array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteData2D()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public double[,] PerInstrumentToPerSiteData(string instrumentTypeId, double[,] data, string[] pins)
      {
         return new PinDataExtractorFor2DSourceData<double>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data (data associated with all the sites on an
      /// instrument) to per site data. The result is a two dimensional array organized by pins then sites.
      /// </summary>
      /// <param name="instrumentTypeId">The instrument type for which you want to extract data.</param>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      /// <exception cref="PinMapException"><c>PerInstrumentToPerSiteData2D()</c> throws a PinMapException if the
      /// method is unable to extract data due to some error in the inputs, or if the parameters are invalid. For more details, check
      /// the PinMapException.Context property.</exception>
      public bool[,] PerInstrumentToPerSiteData(string instrumentTypeId, bool[,] data, string[] pins)
      {
         return new PinDataExtractorFor2DSourceData<bool>(instrumentTypeId, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a one dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the 
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public double[] ExtractPinData(double[] data, string[] pins, string pin)
      {
         // A null instrumentTypeId means no instrument-type filter is applied when mapping pins to
         // sites.
         return new PinDataExtractorFor1DSourceData<double>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a one dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the 
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public bool[] ExtractPinData(bool[] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor1DSourceData<bool>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a jagged array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public double[] ExtractPinData(double[][] data, string[] pins, string pin)
      {
         return new PinDataExtractorForJaggedSourceData<double>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a jagged array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public bool[] ExtractPinData(bool[][] data, string[] pins, string pin)
      {
         return new PinDataExtractorForJaggedSourceData<bool>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a two dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public double[] ExtractPinData(double[,] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor2DSourceData<double>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method extracts data for an item associated with a single overall pin from a set of data for
      /// single pins across all instruments listed in a two dimensional array. No conversion or orientation to the data is performed.
      /// Similar to <see cref="PerInstrumentToPerSiteDataJagged{T}"/>, but with an additional argument which
      /// specifies the name of a pin.
      /// </summary>
      /// <param name="data">The data to be rearranged into a two-dimensional array representing the data for the specified pin.</param>
      /// <param name="pins">This method searches through the specified pin names and extracts the data for
      /// those pins that match.</param>
      /// <param name="pin">The name of the pin in which you want to extract data.</param>
      /// <typeparam name="T">The type of the method <c>ExtractPinData()</c> is the same as the type of the
      /// input data argument.</typeparam>
      /// <returns>A jagged array containing the converted data for the pin, organized by sites.</returns>
      /// <exception cref="ArgumentException">
      ///   <paramref name="pins" /> contains names of pins that are not present in the passed in pin map context.
      /// </exception>
      public bool[] ExtractPinData(bool[,] data, string[] pins, string pin)
      {
         return new PinDataExtractorFor2DSourceData<bool>(instrumentTypeId: null, context: this, data, pins, pin).ExtractPinData();
      }

      /// <summary>
      /// This method converts per instrument data to per site data. The result is a two dimensional
      /// array organized by instruments then sites.  This method should be used when all the data
      /// pins have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      public double[,] PerInstrumentToPerSiteData2D(double[] data, string[] pins)
      {
         // Same conversion as the overload with an instrument type, with the type left null.
         return new PinDataExtractorFor1DSourceData<double>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data to per site data. The result is a two dimensional
      /// array organized by instruments then sites.  This method should be used when all the data
      /// pins have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      public bool[,] PerInstrumentToPerSiteData2D(bool[] data, string[] pins)
      {
         return new PinDataExtractorFor1DSourceData<bool>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data to per site data. The result is a jagged array
      /// organized by instruments then sites.  This method should be used when all the data pins 
      /// have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">An array of data. The length of the array should match the number of total
      /// pins as specified by the length of the pins array.  The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names is listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <typeparam name="T">The return type of the method is the same
      /// type as the input data.</typeparam>
      /// <returns>The converted per site data as a jagged array.</returns>
      public T[][] PerInstrumentToPerSiteDataJagged<T>(T[] data, string[] pins)
      {
         return new PinDataExtractorFor1DSourceData<T>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinDataJagged();
      }

      /// <summary>
      /// This method converts per instrument data to per site data. The return result is a jagged array
      /// organized by instruments then sites.  This method should be used when all the data pins 
      /// have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">A jagged array of data. The length of the jagged array should match the
      /// number of	total pins as specified by the length of the pin array The individual arrays of data
      /// need not be the same length.  The jagged data array must not contain duplicate entries.</param>
      /// <param name="pins">An array of pin names is listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <typeparam name="T">The return type of the method <see cref="PerInstrumentToPerSiteDataJagged{T}"/> is the same
      /// type as the input data.</typeparam>
      /// <returns>The converted per site data as a jagged array.</returns>
      public T[][] PerInstrumentToPerSiteData<T>(T[][] data, string[] pins)
      {
         return new PinDataExtractorForJaggedSourceData<T>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinDataJagged();
      }
      
      /// <summary>
      /// This method converts per instrument data to per site data. The result is a two dimensional
      /// array organized by instruments then sites.  This method should be used when all the data
      /// pins have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      public double[,] PerInstrumentToPerSiteData(double[,] data, string[] pins)
      {
         return new PinDataExtractorFor2DSourceData<double>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      /// <summary>
      /// This method converts per instrument data to per site data. The result is a two dimensional
      /// array organized by instruments then sites.  This method should be used when all the data
      /// pins have matching pin map arrangements.  The pins array is searched to verify all pins are
      /// matching pin maps (vertical ordering of pins corresponding to matching pin map instruments on
      /// different sites).  Site data arrays are built from the first pin to the last and data
      /// is added to the site based on the site of the pin and its ordering across the instruments.
      /// Data is sorted with Instruments first and then Sites, the first array in the 2d data array
      /// containing data for all sites on the first instrument.
      /// </summary>
      /// <param name="data">A two-dimensional array of data. The length of the first dimension of the program array should match the number of
      /// pin names. The array cannot contain duplicate entries.</param>
      /// <param name="pins">An array of pin names listing the pins in the same order as the array
      /// containing data on these pins.</param>
      /// <returns>The converted per site data as a two dimensional array of doubles.</returns>
      public bool[,] PerInstrumentToPerSiteData(bool[,] data, string[] pins)
      {
         return new PinDataExtractorFor2DSourceData<bool>(instrumentTypeId: null, this, data, pins, pin: null).ExtractAllPinData2D();
      }

      #endregion
      /// <summary>
      /// Provides access to the collection of Site objects in context.
      /// </summary>
      public System.Collections.Generic.ICollection<Site> Sites { get { return State.Sites; } }

      /// <summary>
      /// Provides access to the TesterConfiguration accessor for accessing tester metadata.
      /// </summary>
      public TesterConfiguration TesterConfiguration { get { return State.ChannelMap.TesterConfiguration; } }

      /// <summary>
      /// Provides access to the measurement publisher.
      /// </summary>
      public MeasurementPublisherBase MeasurementPublisher => State.MeasurementPublisher;

      /// <summary>
      /// Provides the array of site numbers.
      /// </summary>
      /// <remarks>
      /// There will be one element in the array for each site in the pin map.
      /// </remarks>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, integer array.</value>
      public int[] SiteNumbers => State.SiteNumbers;

      /// <summary>
      /// Provides the array of site numbers.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, integer array.</value>
      public System.Collections.Generic.ICollection<int> SiteNumbersCollection => State.SiteNumbers;

      /// <summary>
      /// Provides the full path of the PinMap file from which this pin map context was created.
      /// </summary>
      public string PinMapPath { get { return State.ChannelMap.Path; } }

      /// <summary>
      /// Returns <see langword="true"/> if the PinMap file uses NIDCPower dot net session based NI-DCPower API.
      /// </summary>
      public bool PinMapUsesNIDCPowerChannelGroups => !TesterConfiguration.DCPowerLegacyMode;

      /// <summary>
      /// Provides the collection of absolute Digital Pattern Project Specifications File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectSpecificationsFilePaths => State.DigitalPatternProjectFiles.SpecificationsFilePaths;

      /// <summary>
      /// Provides the array of absolute Digital Pattern Project Specifications File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, array of string objects.</value>
      public string[] GetDigitalPatternProjectSpecificationsFilePaths()
      {
         // Each call returns a new array copy of the collection.
         return DigitalPatternProjectSpecificationsFilePaths.ToArray();
      }

      /// <summary>
      /// Provides the collection of absolute Digital Pattern Project Levels File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectLevelsFilePaths => State.DigitalPatternProjectFiles.LevelsFilePaths;

      /// <summary>
      /// Provides the array of absolute Digital Pattern Project Levels File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, array of string objects.</value>
      public string[] GetDigitalPatternProjectLevelsFilePaths()
      {
         return DigitalPatternProjectLevelsFilePaths.ToArray();
      }

      /// <summary>
      /// Provides the collection of absolute Digital Pattern Project Timing File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectTimingFilePaths => State.DigitalPatternProjectFiles.TimingFilePaths;

      /// <summary>
      /// Provides the array of absolute Digital Pattern Project Timing File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, array of string objects.</value>
      public string[] GetDigitalPatternProjectTimingFilePaths()
      {
         return DigitalPatternProjectTimingFilePaths.ToArray();
      }

      /// <summary>
      /// Provides the collection of absolute Digital Pattern Project Pattern File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectPatternFilePaths => State.DigitalPatternProjectFiles.PatternFilePaths;

      /// <summary>
      /// Provides the array of absolute Digital Pattern Project Pattern File paths as specified in the PinMap file.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, array of string objects.</value>
      public string[] GetDigitalPatternProjectPatternFilePaths()
      {
         return DigitalPatternProjectPatternFilePaths.ToArray();
      }

      /// <summary>
      /// Provides the collection of Digital Pattern Project Pin Names mapped to absolute Source Waveform File paths as specified in the PinMap File.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectSourceWaveformFilePaths => State.DigitalPatternProjectFiles.SourceWaveformFilePaths;

      /// <summary>
      /// Provides the array of absolute Digital Pattern Project Source Waveform File paths as specified in the PinMap file.
      /// The paths are mapped 1:1 to the collection of Digital Pattern Project Pin names as returned from GetDigitalPatternProjectPinNames().
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, array of string objects.</value>
      public string[] GetDigitalPatternProjectSourceWaveformFilePaths()
      {
         return DigitalPatternProjectSourceWaveformFilePaths.ToArray();
      }

      /// <summary>
      /// Provides the collection of Digital Pattern Project Pin Names mapped to absolute Capture Waveform File paths as specified in the PinMap File.
      /// </summary>
      /// <value>The native API will ensure this returns a non-null, but possibly empty, collection of string objects.</value>
      public System.Collections.Generic.ICollection<string> DigitalPatternProjectCaptureWaveformFilePaths => State.DigitalPatternProjectFiles.CaptureWaveformFilePaths;
   }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    public partial class PinMapContext
    {
        #region NIDigitalPattern publish data functions
        #region Digital Pattern File Paths

        /// <summary>
        /// Gets the digital pattern project capture waveform file paths.
        /// </summary>
        /// <returns>The digital pattern project capture waveform file paths</returns>
        public string[] GetDigitalPatternProjectCaptureWaveformFilePaths()
        {
            return DigitalPatternProjectCaptureWaveformFilePaths.ToArray();
        }

        #endregion

        #region GetNIDigitalPatternInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIDigitalPattern instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIDigitalPattern instrument names</returns>
        public string[] GetNIDigitalPatternInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niDigitalPattern");
        }
        #endregion

        #region GetNIDigitalPatternSession(s)

        /// <inheritdoc/>
        public void GetNIDigitalPatternSessions(string[] pins, out ulong[] sessions, out string[] channelLists, out string[] siteLists)
        {
            // Pin names are expanded here, for example from pin groups, so the query below only
            // sees concrete pin names.
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins), 
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            pinQueryData.GenerateSessionData(out sessions, out channelLists, out siteLists);
        }

        /// <inheritdoc/>
        public void GetNIDigitalPatternSessions(string pin, out ulong[] sessions, out string[] channelLists, out string[] siteLists)
        {
            var expandedPinNames = ValidateAndExpandPinNames(pin,
                nameof(pin),
                ValidPinTypes.AllPins);

            GetNIDigitalPatternSessions(expandedPinNames, out sessions, out channelLists, out siteLists);
        }

        /// <inheritdoc/>
        public void GetNIDigitalPatternSession(string[] pins, out ulong session, out string channelList, out string siteList)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            ulong[] sessions;
            string[] channelLists;
            string[] siteLists;
            pinQueryData.GenerateSessionData(out sessions, out channelLists, out siteLists);
            // The single-session overloads require that all the pins resolve to exactly one
            // instrument session. Zero or several sessions throw, and the message includes the
            // count found.
            if (sessions.Length != 1)
            {
                throw new PinMapException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Properties.ErrorMessages.IncorrectNumberOfSessions, 
                    sessions.Length));
            }
            session = sessions[0];
            channelList = channelLists[0];
            siteList = siteLists[0];
        }

        /// <inheritdoc/>
        public void GetNIDigitalPatternSession(string pin, out ulong session, out string channelList, out string siteList)
        {
            string[] expandedPinNames = ValidateAndExpandPinNames(pin,
                nameof(pin),
                ValidPinTypes.AllPins);

            GetNIDigitalPatternSession(expandedPinNames, out session, out channelList, out siteList);
        }

        /// <summary>
        /// Returns an array of the NIDigitalPattern session numbers found in the pin map for this pin map context.
        /// This function can be used if the session number for each NIDigitalPattern instrument is needed.
        /// </summary>
        /// <returns>Array of NIDigitalPattern session numbers</returns>
        public ulong[] GetNIDigitalPatternSessions()
        {
            return InternalGetAllSessionData("niDigitalPattern");
        }

        /// <summary>
        /// Used to set the session number into a NIDigitalPattern instrument's data.
        /// </summary>
        /// <param name="instrumentName">Pin map name of the NIDigitalPattern instrument</param>
        /// <param name="session">Session number for the NIDigitalPattern instrument</param>
        public void SetNIDigitalPatternSession(string instrumentName, ulong session)
        {
            // The empty string is the channel group id, and no channel-group-missing exception
            // provider is passed for this instrument type. An instrument name that is not in this
            // context throws the exception made by CreateInstrumentNotInContextException.
            InternalSetSessionDataWithErrorProvider("niDigitalPattern", instrumentName, "", session, null, CreateInstrumentNotInContextException);
        }

        #endregion

        #region PublishPatternResults

        #region PublishPatternResults functions for jagged arrays, multidimensional arrays, and flat arrays

        /// <inheritdoc/>
        public void PublishPatternResults(string[] pins, string publishedDataId, bool[][] patternResults)
        {
            InternalPublishPatternResults(pins,
                publishedDataId,
                patternResults,
                (array, i, j) => array[i][j],
                (pinQueryData, array) => pinQueryData.VerifyPatternResults(array));
        }

        /// <inheritdoc/>
        public void PublishPatternResults(string[] pins, string publishedDataId, bool[,] patternResults)
        {
            InternalPublishPatternResults(pins,
                publishedDataId,
                patternResults,
                (array, i, j) => array[i, j],
                (pinQueryData, array) => pinQueryData.VerifyPatternResults(array));
        }

        /// <inheritdoc/>
        public void PublishPatternResults(string[] pins, string publishedDataId, bool[] patternResults)
        {
            InternalPublishPatternResults(pins,
                publishedDataId,
                patternResults,
                (array, i, j) => array[j],
                 (pinQueryData, array) => pinQueryData.VerifyPatternResults(array));
        }

        #endregion

        /// <summary>
        /// Groups results by channel group (instrument site) and combines them into one boolean per
        /// test site. The accessor takes (array, channel group index, position of the site within
        /// that group), so the jagged, 2D and flat overloads share this loop. The flat overload
        /// ignores the group index and reads array[j], so a flat array holds one value per site
        /// position, repeated for every group.
        /// </summary>
        private void InternalPublishPatternResults<T>(string[] pins, string publishedDataId, T instrumentSitePatternResults, Func<T,int,int,bool> getArrayItem, Action<NIDigitalPatternPinQueryData, T> verifyData)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins), 
                ValidPinTypes.AllPins);
            ValidatePinPublishParameters(publishedDataId, instrumentSitePatternResults, "measurements");
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            // Verification runs before any element is read, so array shape errors surface as
            // validation exceptions and not as index exceptions inside the loop.
            verifyData(pinQueryData, instrumentSitePatternResults);
            // Indexed by site index as returned from GetSiteIndexes, which must be below
            // Sites.Count. A site that no channel group touches stays null.
            bool?[] perSiteData = new bool?[Sites.Count];
            int numberOfInstrumentSites = pinQueryData.NumberOfChannelGroups;

            for (int patternSiteNumber = 0; patternSiteNumber < numberOfInstrumentSites; ++patternSiteNumber)
            {
                IList<int> patternSites = pinQueryData.GetSiteIndexes(patternSiteNumber);
                for (int siteIndex = 0; siteIndex < patternSites.Count; ++siteIndex)
                {
                    bool testSiteValue = getArrayItem(instrumentSitePatternResults, patternSiteNumber, siteIndex);
                    var testSiteIndex = patternSites[siteIndex];
                    if (perSiteData[testSiteIndex] != null)
                    {
                        // A site served by more than one channel group passes only if every group
                        // passed it. For example, true from group 0 and false from group 1 gives
                        // false. Nullable AND would keep null, but this branch only runs once the
                        // slot is already non-null.
                        perSiteData[testSiteIndex] &= testSiteValue;
                    }
                    else
                    {
                        // The first result seen for a site starts the value, so a site's first
                        // result is never ANDed against a default of false.
                        perSiteData[testSiteIndex] = testSiteValue;
                    }
                }
            }
            PublishPerSiteBoolean(publishedDataId, perSiteData);
        }

        //Publish per site results
        private void PublishPerSiteBoolean(string publishedDataId, IList<bool?> perSiteData)
        {
            int siteArrayIndex = 0;
            foreach (var site in Sites)
            {
                // Assumes perSiteData is ordered like Sites. Value throws
                // InvalidOperationException for a site that got no result, so every site in the
                // context must be covered by at least one channel group for the given pins.
                MeasurementPublisher.PublishBool(site.SiteNumber, string.Empty, publishedDataId, perSiteData[siteArrayIndex].Value);
                ++siteArrayIndex;
            }
        }
        #endregion
        #region PerInstrumentToPerSite Pattern Results / Waveforms

        #region PerInstrumentToPerSitePatternResults/Waveforms
        /// <inheritdoc/>
        public bool[] PerInstrumentToPerSitePatternResults(string[] pins, bool[,] patternResults)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins), 
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            pinQueryData.VerifyPerInstrumentData(patternResults, nameof(patternResults), Properties.ErrorMessages.PatternBurstDataIncorrect2DArraySizeErrorMessage);

            return PerInstrumentToPerSitePatternResults(patternResults, (array, i, j) => array[i, j], pinQueryData);
        }

        /// <inheritdoc/>
        public bool[] PerInstrumentToPerSitePatternResults(string[] pins, bool[][] patternResults)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            pinQueryData.VerifyPerInstrumentData(patternResults, nameof(patternResults), Properties.ErrorMessages.PatternBurstDataIncorrectJaggedArraySize1ErrorMessage, Properties.ErrorMessages.PatternBurstDataIncorrectJaggedArraySize2ErrorMessage);

            return PerInstrumentToPerSitePatternResults(patternResults, (array, i, j) => array[i][j], pinQueryData);
        }

        /// <summary>
        /// perSiteData starts as all false, so any site that no channel group maps to comes back
        /// false and not as a missing value.
        /// </summary>
        private bool[] PerInstrumentToPerSitePatternResults<T>(T patternResults, Func<T, int,int,bool> getSinglePatternResult, NIDigitalPatternPinQueryData pinQueryData)
        {
            bool[] perSiteData = new bool[Sites.Count];
            var patternResultsCopier = new PatternResultsCopier<T>(perSiteData, patternResults, getSinglePatternResult);
            PerInstrumentToPerSiteData(patternResultsCopier, pinQueryData);

            return perSiteData;
        }

        /// <inheritdoc/>
        public UInt32[,] PerInstrumentToPerSiteWaveforms(string[] pins, uint[,,] instrumentWaveforms)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            pinQueryData.VerifyPerInstrumentData(instrumentWaveforms, nameof(instrumentWaveforms), Properties.ErrorMessages.InstrumentDataIncorrect3DArraySizeErrorMessage);
            // Each per-site row gets the length of the third dimension, which is the number of
            // samples per waveform.
            UInt32[,] perSiteWaveforms = new uint[Sites.Count, instrumentWaveforms.GetLength(2)];
            PerInstrumentToPerSiteData(new MultidimensionalWaveformCopier(perSiteWaveforms, instrumentWaveforms), pinQueryData);
            return perSiteWaveforms;
        }

        /// <inheritdoc/>
        public UInt32[][] PerInstrumentToPerSiteWaveforms(string[] pins, uint[][][] instrumentWaveforms)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            pinQueryData.VerifyPerInstrumentData(instrumentWaveforms, nameof(instrumentWaveforms), Properties.ErrorMessages.InstrumentDataIncorrectJaggedArraySize1ErrorMessage, Properties.ErrorMessages.InstrumentDataIncorrectJaggedArraySize2ErrorMessage);
            // Rows are left null here and filled in by the copier. A site that no group maps to
            // keeps a null row.
            UInt32[][] perSiteWaveforms = new uint[Sites.Count][];
            PerInstrumentToPerSiteData(new JaggedWaveformCopier(perSiteWaveforms, instrumentWaveforms), pinQueryData);
            return perSiteWaveforms;
        }

        /// <summary>
        /// Walks every (channel group, position in group) pair and hands it to the copier together
        /// with the site index it maps to. The copier decides how data moves for each layout, and
        /// merges the data of a site listed under several groups.
        /// </summary>
        private static void PerInstrumentToPerSiteData(IPerInstrumentToPerSiteDataCopier dataCopier, NIDigitalPatternPinQueryData pinQueryData)
        {
            int numberOfPerInstrumentSites = pinQueryData.NumberOfChannelGroups;
            for (int instrumentSite = 0; instrumentSite < numberOfPerInstrumentSites; ++instrumentSite)
            {
                IList<int> testSites = pinQueryData.GetSiteIndexes(instrumentSite);
                for (int siteArrayIndex = 0; siteArrayIndex < testSites.Count; ++siteArrayIndex)
                {
                    int siteIndex = testSites[siteArrayIndex];
                    dataCopier.CopyDataFromPerInstrumentToPerSiteStructure(instrumentSite, siteArrayIndex, siteIndex);
                }
            }
        }

        #endregion

        #region PerSiteToPerInstrumentWaveforms

        /// <inheritdoc/>
        public UInt32[,,] PerSiteToPerInstrumentWaveforms(string[] pins, uint[,] perSiteWaveforms)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            // Only the first dimension is checked against the site count. The second dimension is
            // taken as the vector count for all sites.
            ValidatePerSiteDataSize(perSiteWaveforms, nameof(perSiteWaveforms));
            int numberOfSiteInstruments = pinQueryData.NumberOfChannelGroups;
            int maxSitesPerInstrument = pinQueryData.MaximumSitesPerChannelGroup;
            int numberOfVectors = perSiteWaveforms.GetLength(1);
            // The middle dimension is the largest number of sites in any channel group. For
            // smaller groups, the unused slots stay zero. For example, groups of 3 and 2 sites
            // give a size of 3, and group 1 leaves slot 2 zeroed.
            UInt32[,,] perInstrumentWaveforms = new uint[numberOfSiteInstruments, maxSitesPerInstrument, numberOfVectors];
            for (int instrument = 0; instrument < numberOfSiteInstruments; ++instrument)
            {
                IList<int> sites = pinQueryData.GetSiteIndexes(instrument);
                for (int siteArrayIndex = 0; siteArrayIndex < sites.Count; ++siteArrayIndex)
                {
                    int patternSite = sites[siteArrayIndex];
                    for (int i = 0; i < numberOfVectors; ++i)
                    {
                        perInstrumentWaveforms[instrument, siteArrayIndex, i] = perSiteWaveforms[patternSite, i];
                    }
                }
            }
            return perInstrumentWaveforms;
        }

        /// <inheritdoc/>
        public UInt32[][][] PerSiteToPerInstrumentWaveforms(string[] pins, uint[][] perSiteWaveforms)
        {
            pins = ValidateAndExpandPinNames(pins, 
                nameof(pins),
                ValidPinTypes.AllPins);
            NIDigitalPatternPinQueryData pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);
            ValidatePerSiteDataSize(perSiteWaveforms, nameof(perSiteWaveforms));
            int numberOfSiteInstruments = pinQueryData.NumberOfChannelGroups;
            UInt32[][][] perInstrumentWaveforms = new UInt32[numberOfSiteInstruments][][];
            for (int instrument = 0; instrument < numberOfSiteInstruments; ++instrument)
            {
                IList<int> sites = pinQueryData.GetSiteIndexes(instrument);
                perInstrumentWaveforms[instrument] = new UInt32[sites.Count][];
                for (int siteArrayIndex = 0; siteArrayIndex < sites.Count; ++siteArrayIndex)
                {
                    int patternSite = sites[siteArrayIndex];
                    // The per-site row array is placed in the result as it is, not copied element
                    // by element, so the output shares those rows with the input.
                    perInstrumentWaveforms[instrument][siteArrayIndex] = perSiteWaveforms[patternSite];
                }
            }
            return perInstrumentWaveforms;
        }

        /// <summary>
        /// The first dimension of per-site data must equal the number of sites in this context.
        /// Otherwise an exception names the context and both sizes.
        /// </summary>
        private void ValidatePerSiteDataSize(Array perSiteData, string perSiteDataParameterName)
        {
            if (perSiteData.GetLength(0) != Sites.Count)
            {
                throw new PinMapArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Properties.ErrorMessages.PerSiteDataArraySizeErrorMessage, Sites.Count, State.ErrorMessageInformation.PinMapContextName, perSiteData.GetLength(0)),
                    perSiteDataParameterName);
            }
        }
        #endregion
        #endregion

        #endregion
        #region DAQ
        #region GetAllInstrumentDefinitions (for custom instrument type)
        /// <inheritdoc />
        public void GetAllInstrumentDefinitions(string instrumentTypeId,
            out string[] instrumentNames,
            out string[] channelGroupIds,
            out string[] channelLists)
        {
            ValidateCustomInstrumentTypeId(instrumentTypeId);
            InternalGetAllInstrumentDefinitions(instrumentTypeId, out instrumentNames, out channelGroupIds, out channelLists);
        }
        #endregion

        #region GetNIDCPowerInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIDCPower instruments configured for this context and the corresponding channel list.
        /// </summary>
        /// <param name="channelLists">Output array of channel lists associated with the instrument names.</param>
        /// <returns>An array of NIDCPower instrument names</returns>
        public string[] GetNIDCPowerInstrumentNames(out string[] channelLists)
        {
            // The argument selects which DCPower mode this call is valid in: this overload uses
            // true, and GetNIDCPowerResourceStrings uses false. Both read the same niDCPower
            // definitions.
            ValidateDCPowerLegacyMode(true);
            string[] instrumentNames;
            string[] channelGroupIds;
            InternalGetAllInstrumentDefinitions("niDCPower", out instrumentNames, out channelGroupIds, out channelLists);
            return instrumentNames;
        }

        /// <summary>
        /// Returns an array of the names of the NIDCPower instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIDCPower instrument names</returns>
        public string[] GetNIDCPowerResourceStrings()
        {
            ValidateDCPowerLegacyMode(false);
            string[] instrumentNames;
            string[] channelGroupIds;
            string[] channelLists;
            InternalGetAllInstrumentDefinitions("niDCPower", out instrumentNames, out channelGroupIds, out channelLists);
            return instrumentNames;
        }
        #endregion
        #region GetNIHSDIOInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIHSDIO instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIHSDIO instrument names</returns>
        public string[] GetNIHSDIOInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niHSDIO");
        }
        #endregion
        #region GetNIRFSAInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIRFSA instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIRFSA instrument names</returns>
        public string[] GetNIRFSAInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niRFSA");
        }
        #endregion
        #region GetNIRFmxInstrumentNames

        /// <summary>
        /// Returns an array of the names of the niRFmx instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIRFmx instrument names</returns>
        public string[] GetNIRFmxInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niRFmx");
        }
        #endregion
        #region GetNIRFSGInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIRFSG instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIRFSG instrument names</returns>
        public string[] GetNIRFSGInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niRFSG");
        }
        #endregion
        #region GetNIRFPMInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIRFPM instruments configured for this context and the corresponding calibration file paths, iviswitch and fpga file paths.
        /// </summary>
        /// <param name="instrumentNames">Output array of instrument names.</param>
        /// <param name="calibrationFilePaths">Output array of calibration file paths associated with the instrument names.</param>
        /// <param name="niIviSwitchNames">Output array of NIIviSwitches associated with the instrument names.</param>
        /// <param name="fpgaFilePaths">Output array of FPGA file paths associated with the instrument names.</param>
        public void GetNIRFPMInstrumentNames(out string[] instrumentNames, out string[] calibrationFilePaths, out string[] niIviSwitchNames, out string[] fpgaFilePaths)
        {
            // Channel groups of niRFPM that are only present because a custom model-based
            // instrument added that type id are left out. OfType then drops any instrument that is
            // not an NIRFPMInstrument.
            var rfpmInstruments = TesterConfiguration.GetChannelGroups("niRFPM")
                                               .Where(channelGroup => ChannelGroupIsInThisContext(channelGroup) && !channelGroup.SupportForTypeIdWasAddedForCustomModelBasedInstrument("niRFPM"))
                                               .Select(channelGroup => channelGroup.Instrument)
                                               .OfType<NIRFPMInstrument>()
                                               .ToArray();

            instrumentNames = rfpmInstruments.Select(rfpmInstrument => rfpmInstrument.Name).ToArray();
            // The four output arrays are built from the same ordered array, so index i refers to
            // the same instrument in every one. Relative file paths are resolved, and
            // IviSwitchName is returned as stored.
            calibrationFilePaths = rfpmInstruments.Select(rfpmInstrument => ResolvePathIfRelative(rfpmInstrument.CalibrationFilePath)).ToArray();
            niIviSwitchNames = rfpmInstruments.Select(rfpmInstrument => rfpmInstrument.IviSwitchName).ToArray();
            fpgaFilePaths = rfpmInstruments.Select(rfpmInstrument => ResolvePathIfRelative(rfpmInstrument.FPGAFilePath)).ToArray();
        }
        #endregion
        #region GetFPGAInstrumentNames

        /// <summary>
        /// Returns the names of all the FPGA instruments configured for this context.
        /// </summary>
        /// <param name="instrumentNames">Output array of FPGA instrument names.</param>
        /// <param name="fpgaFilePaths">Output array of FPGA file paths associated with the instrument names.</param>
        public void GetFPGAInstrumentNames(out string[] instrumentNames, out string[] fpgaFilePaths)
        {
            IList<FPGAInstrument> fpgaInstruments = GetFPGAInstruments();
            instrumentNames = fpgaInstruments.Select(instrument => instrument.Name).ToArray();
            fpgaFilePaths = fpgaInstruments.Select(instrument => ResolvePathIfRelative(instrument.FPGAFilePath)).ToArray();
        }
        #endregion
        #region GetNIDmmInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIDmm instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIDmm instrument names</returns>
        public string[] GetNIDmmInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niDMM");
        }
        #endregion
        #region GetNIScopeInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIScope instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIScope instrument names</returns>
        public string[] GetNIScopeInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niScope");
        }
        #endregion


        #region GetNIFGenInstrumentNames

        /// <summary>
        /// Returns an array of the names of the NIFGen instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIFGen instrument names</returns>
        public string[] GetNIFGenInstrumentNames()
        {
            return InternalGetAllInstrumentNames("niFGen");
        }
        #endregion
        #region GetNIDAQmxTaskNames

        /// <summary>
        /// Returns an array of the names of the NIDAQmx tasks configured for this context given the task type passed in.
        /// The task type can be: one of the following: "AI", "AO", "DIO", "CI", "CO" or "CTRMixed".
        /// 
        /// Using a task type that is not one of the previously listed strings is likely to result in an empty list being returned.
        /// 
        /// If no task type is passed in, all NIDAQmx tasks are added to the list.
        /// </summary>
        /// <param name="taskType">Pre-set task types are: "AI", "AO", "DIO", "CI", "CO" or "CTRMixed"</param>
        /// <param name="channelLists">Array of channel lists associated with the instrument names</param>
        /// <returns>An array of NIDAQmx task names</returns>
        public string[] GetNIDAQmxTaskNames(string taskType, out string[] channelLists)
        {
            string[] taskNames;
            string[] channelGroupIds;

            // A null or empty task type matches every DAQmx task. Any other value matches only
            // tasks for which TaskHasTaskType is true.
            Func<Instrument, bool> returnValueArrayFilter = string.IsNullOrEmpty(taskType) ?
                (task) => true : (task) => TaskHasTaskType(taskType, task);

            InternalGetAllInstrumentDefinitions("niDAQmx", out taskNames, out channelGroupIds, out channelLists, returnValueArrayFilter);
            return taskNames;
        }
        #endregion
        #endregion
        #region SwitchExecutive

        #region GetSwitchNames

        /// <summary>
        /// Gets the switch names of the specified switch type.
        /// </summary>
        /// <param name="switchTypeId">Type id of the switch to get names for</param>
        /// <returns>Switch names for the given switch type</returns>
        public string[] GetSwitchNames(string switchTypeId)
        {
            return TesterConfiguration.Multiplexers.Where(multiplexer => SwitchIsInThisContext(multiplexer) && multiplexer.TypeId == switchTypeId)
                                                   .Select(multiplexer => multiplexer.Name)
                                                   .ToArray();
        }
        #endregion

        #region GetSwitchExecutiveVirtualDeviceNames

        /// <summary>
        /// Gets the VirtualDevice names for the Switch Executive.
        /// </summary>
        /// <returns>VirtualDevice names for the Switch Executive</returns>
        public string[] GetSwitchExecutiveVirtualDeviceNames()
        {
            return TesterConfiguration.SwitchExecutiveVirtualDevices.Where(virtualDevice => SwitchExecutiveVirtualDeviceIsInThisContext(virtualDevice))
                                                                    .Select(virtualDevice => virtualDevice.Name)
                                                                    .ToArray();
        }
        #endregion

        #region GetNIRelayDriverModuleNames

        /// <summary>
        /// Returns an array of the names of the NIRelayDriver instruments configured for this context.
        /// </summary>
        /// <returns>An array of NIRelayDriver Module names</returns>
        public string[] GetNIRelayDriverModuleNames()
        {
            return InternalGetAllInstrumentNames("niRelayDriver");
        }
        #endregion
        #endregion

        #region Model Based Instruments

        #region GetModelBasedInstrumentNames
        /// <inheritdoc />
        public IModelBasedInstrumentInstanceData[] GetModelBasedInstrumentNames(string category, string subcategory)
        {
            string[] instrumentNames = GetModelBasedInstrumentNamesInPinMap();

            // The subcategory is used only when a category is also given. Both comparisons are
            // invariant-culture and case-insensitive.
            if (!string.IsNullOrEmpty(category))
            {
                if (string.IsNullOrEmpty(subcategory))
                {
                    instrumentNames = GetInstrumentsOfCategory(instrumentNames, category);
                }
                else
                {
                    instrumentNames = GetInstrumentsOfCategoryAndSubCategory(instrumentNames, category, subcategory);
                }
            }

            return instrumentNames
                .Select(instrumentName => new ModelBasedInstrumentInstanceData(instrumentName, TesterConfiguration.InstrumentLibrary.GetInstrumentModelName(instrumentName)))
                .Cast<IModelBasedInstrumentInstanceData>()
                .ToArray();
        }

        private string[] GetModelBasedInstrumentNamesInPinMap()
        {
            // Cast, not OfType, is used here, so any instrument in these channel groups that is
            // not an NIModelBasedInstrument throws InvalidCastException.
            return TesterConfiguration.GetChannelGroups("niModelBasedInstrument")
                                                .Where(channelGroup => ChannelGroupIsInThisContext(channelGroup) && !channelGroup.SupportForTypeIdWasAddedForCustomModelBasedInstrument("niModelBasedInstrument"))
                                                .Select(channelGroup => channelGroup.Instrument)
                                                .Cast<NIModelBasedInstrument>()
                                                .Select(instrument => instrument.PinMapInstrumentName)
                                                .ToArray();
        }

        private string[] GetInstrumentsOfCategory(string[] instrumentNames, string category)
        {
            // Equals is called on the library's category value, so that value must not be null for
            // any instrument in the pin map.
            return instrumentNames.Where(instrumentName => TesterConfiguration.InstrumentLibrary.GetInstrumentCategory(instrumentName).Equals(category, StringComparison.InvariantCultureIgnoreCase))
                                  .ToArray();
        }

        private string[] GetInstrumentsOfCategoryAndSubCategory(string[] instrumentNames, string category, string subcategory)
        {
            return instrumentNames.Where(instrumentName => TesterConfiguration.InstrumentLibrary.GetInstrumentCategory(instrumentName).Equals(category, StringComparison.InvariantCultureIgnoreCase) &&
                                                          TesterConfiguration.InstrumentLibrary.GetInstrumentSubcategory(instrumentName).Equals(subcategory, StringComparison.InvariantCultureIgnoreCase))
                                  .ToArray();
        }
        #endregion

        #region GetModelBasedInstrumentProperties
        /// <inheritdoc />
        public IModelBasedInstrumentPropertyList GetModelBasedInstrumentProperties(string instrumentName)
        {
            return TesterConfiguration.InstrumentLibrary.GetModelBasedInstrumentProperties(instrumentName);
        }
        #endregion

        #region GetModelBasedInstrumentResourceProperties
        /// <inheritdoc />
        public IModelBasedInstrumentResourcePropertyList[] GetModelBasedInstrumentResourceProperties(string instrumentName)
        {
            return TesterConfiguration.InstrumentLibrary.GetModelBasedResourceProperties(instrumentName);
        }
        #endregion

        #region GetModelBasedInstrumentResourceNames

        /// <inheritdoc />
        public string[] GetModelBasedInstrumentResourceNames(string instrumentName)
        {
            return TesterConfiguration.InstrumentLibrary.GetModelBasedInstrumentResourceNames(instrumentName);
        }
        #endregion

        #endregion

        #region GetAllSessionData (for custom instrument type)
        /// <inheritdoc />
        public void GetAllSessionData(
            string instrumentTypeId,
            out object[] sessionData,
            out string[] channelGroupIds,
            out string[] channelLists)
        {
            ValidateCustomInstrumentTypeId(instrumentTypeId);
            InternalGetAllSessionData(instrumentTypeId, out sessionData, out channelGroupIds, out channelLists);
        }
        #endregion
        #region NIDCPower

        #region GetNIDCPowerSessions

        /// <summary>
        /// Returns an array of the NIDCPower session references found in the pin map for this pin map context.
        /// This function can be used if the session reference for each NIDCPower instrument is needed.
        /// </summary>
        /// <returns>Array of NIDCPower session references</returns>
        public ulong[] GetNIDCPowerSessions()
        {
            return InternalGetAllSessionData("niDCPower");
        }
        #endregion

        #region SessionsWereCreatedInCodeModuleExecutingInLabViewDevelopmentSystem

        /// <summary>
        /// Returns true if sessions were created in a code module executing inside the LabVIEW development system.
        /// </summary>
        /// <param name="instrumentTypeId">Instrument type ID to test for creation</param>
        /// <returns>True if sessions were created inside labview, false if they were not created inside labview.</returns>
        public bool SessionsWereCreatedInCodeModuleExecutingInLabViewDevelopmentSystem(string instrumentTypeId)
        {
            bool sessionCreated;
            // A type id that was never recorded counts as false.
            return State.ChannelMap.SessionsCreatedInCodeModuleExecutingInLabViewDevelopmentSystem.TryGetValue(instrumentTypeId, out sessionCreated) && sessionCreated;
        }
        #endregion
        #endregion
        #region NIHSDIO

        #region GetNIHSDIOSessions

        /// <summary>
        /// Returns a list of the NIHSDIO acquisition and generation sessions for this context.
        /// </summary>
        /// <param name="acquisitionSessions">List of acquisition sessions</param>
        /// <param name="generationSessions">List of generation sessions</param>
        public void GetNIHSDIOSessions(out ulong[] acquisitionSessions, out ulong[] generationSessions)
        {
            object[] sessionData;
            string[] channelGroupIds;
            string[] channelLists;
            InternalGetAllSessionData("niHSDIO", out sessionData, out channelGroupIds, out channelLists);
            List<ulong> acqSessions = new List<ulong>();
            List<ulong> genSessions = new List<ulong>();
            // Each session data item must be an NIHSDIOSessionPair, or the foreach cast throws.
            // The two output arrays stay index-aligned, one entry per pair.
            foreach (NIHSDIOInstrument.NIHSDIOSessionPair sessions in sessionData)
            {
                acqSessions.Add(sessions.AcquisitionSession);
                genSessions.Add(sessions.GenerationSession);
            }
            acquisitionSessions = acqSessions.ToArray();
            generationSessions = genSessions.ToArray();
        }
        #endregion
        #endregion
        #region SwitchExecutive

        #region GetSwitchSessions

        /// <summary>
        /// Returns an array of session numbers (that are type void *) for the given switch type found in the pin map for this pin map context.
        /// This function can be used if the session number for each of the switch instruments is needed.
        /// </summary>
        /// <param name="switchTypeId">Switch type to get sessions for</param>
        /// <returns>Array of switch session numbers (void *)</returns>
        public object[] GetSwitchSessions(string switchTypeId)
        {
            // Switches that have no session data set yet are skipped, so the result can be shorter
            // than GetSwitchNames for the same type.
            return TesterConfiguration.Multiplexers.Where(SwitchIsInThisContext)
                                           .Where(multiplexer => multiplexer.TypeId == switchTypeId && multiplexer.SessionData != null)
                                           .Select(multiplexer => multiplexer.SessionData)
                                           .ToArray();
        }
        #endregion

        #region GetSwitchExecutiveSessions

        /// <summary>
        /// Get the session numbers for all switch executive virtual devices in the pin map context.
        /// </summary>
        /// <returns>Array of switch executive session numbers</returns>
        public ulong[] GetSwitchExecutiveSessions()
        {
            // Virtual devices that have no session yet are skipped, not reported as errors.
            return TesterConfiguration.SwitchExecutiveVirtualDevices.Where(SwitchExecutiveVirtualDeviceIsInThisContext)
                                                                    .Where(virtualDevice => virtualDevice.Session.HasValue)
                                                                    .Select(virtualDevice => virtualDevice.Session.Value)
                                                                    .ToArray();
        }

        /// <summary>
        /// Get the session numbers for a specific pin name and instrument type id.
        /// </summary>
        /// <param name="pin">Pin name to get session for</param>
        /// <param name="instrumentTypeId">Instrument type id for switch executive instrument that switch virtual device is connected to</param>
        /// <param name="pinMapContexts">Array of pin map contexts for the context for the given pin name for each site</param>
        /// <param name="switchExecutiveVirtualDeviceSessions">Array of switch executive virtual device sessions for the instrument for the given pin name for each site</param>
        /// <param name="routeNames">Array of route names for each site for the given pin name</param>
        public void GetSwitchExecutiveSessions(string pin, string instrumentTypeId, out IPinMapContext[] pinMapContexts, out ulong[] switchExecutiveVirtualDeviceSessions, out string[] routeNames)
        {
            List<IPinMapContext> pinMapContextList = new List<IPinMapContext>();
            List<UInt64> virtualDeviceSessionList = new List<UInt64>();
            List<string> routeNamesList = new List<string>();

            VerifyPinNameParameterIsInContext(pin, nameof(pin));

            // The three outputs are index-aligned, one entry per site in Sites order. Each site
            // gets its own single-site context for use with its route.
            foreach (var site in Sites)
            {
                pinMapContextList.Add(CreatePinMapContextWithSite(site.SiteNumber));
                var virtualDevice = site.GetDUTPin(pin, instrumentTypeId).SwitchExecutiveVirtualDevice;
                // A pin on a site that is not routed through a Switch Executive virtual device, or
                // a device without a session, stops the whole call. No partial arrays are
                // returned.
                if (virtualDevice == null)
                {
                    throw new PinMapException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Properties.ErrorMessages.SwitchExecutiveVirtualDeviceNotFoundInPin, pin));
                }
                var session = virtualDevice.Session;
                if (session == null)
                {
                    throw new PinMapException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Properties.ErrorMessages.NoSessionSetSwitchExecutiveVirtualDeviceErrorMessage, virtualDevice.Name));
                }
                virtualDeviceSessionList.Add(session.Value);
                routeNamesList.Add(State.ChannelMap.State.SwitchExecutiveCachedData.GetRouteName(pin, site.SiteNumber, instrumentTypeId));
            }

            pinMapContexts = pinMapContextList.ToArray();
            switchExecutiveVirtualDeviceSessions = virtualDeviceSessionList.ToArray();
            routeNames = routeNamesList.ToArray();
        }

        #endregion
        #endregion
        #region GetSessions
        #region GetNIRFSASessions

        /// <summary>
        /// Returns the RFSA session numbers found in the pin map for this pin map context.
        /// This function can be used if the session number for each RFSA instrument is needed.
        /// </summary>
        /// <returns>Array of NIRFSA session numbers</returns>
        public ulong[] GetNIRFSASessions()
        {
            return InternalGetAllSessionData("niRFSA");
        }
        #endregion
        #region GetNIRFmxSessions

        /// <summary>
        /// Returns an array of the RFmx instance handles found in the pin map for this pin map context.
        /// This function can be used if the instance handle for each instrument is needed.
        /// </summary>
        /// <returns>Array of RFmx instance handles</returns>
        public ulong[] GetNIRFmxSessions()
        {
            return InternalGetAllSessionData("niRFmx");
        }
        #endregion
        #region GetNIRFSGSessions

        /// <summary>
        /// Returns the session numbers for the NIRFSG sessions found in the pin map for this pin map context.
        /// This function can be used if the session number for each RFGenerator is needed.
        /// </summary>
        /// <returns>Array of NIRFSG session numbers</returns>
        public ulong[] GetNIRFSGSessions()
        {
            return InternalGetAllSessionData("niRFSG");
        }
        #endregion        
        #region GetNIRFPMSession
        /// <summary>
        /// Returns the NIRFPM sessions found in the pin map for this pin map context.
        /// </summary>
        /// <returns>Array of NIRFPM sessions</returns>
        public ulong[] GetNIRFPMSessions()
        {
            return InternalGetAllSessionData("niRFPM");
        }
        #endregion
        #region GetFPGAInstrumentFPGAVIReferences

        private IEnumerable<ulong> GetFPGAInstrumentFPGAVIReferences()
        {
            // FPGA instruments whose VI reference is null are dropped, so this list can be shorter
            // than the FPGA instrument list.
            return GetFPGAInstruments().Select(instr => instr.FPGAVIReference)
                .Where(fpgaViReference => fpgaViReference != null)
                .Cast<ulong>();
        }
        #endregion
        #region GetModelBasedInstrumentFPGAVIReferences

        private IEnumerable<ulong> GetModelBasedInstrumentFPGAVIReferences()
        {
            return TesterConfiguration.Instruments
                .OfType<NIModelBasedInstrument>()
                .Where(InstrumentIsInThisContext)
                .Where(instrument => instrument.SupportsFPGAInstrument)
                .Select(instrument => instrument.GetFPGAVIReference())
                .Where(fpgaViReference => fpgaViReference != null)
                .Cast<ulong>();
        }
        #endregion
        #region GetFPGAVIReferences

        /// <summary>
        /// Returns an array of FPGA VI references in the pin map context of the FPGA VI reference tunnel associated with each FPGA session.
        /// For each FPGA session, the NIFPGA Open FPGA VI Reference node should use the corresponding FPGA VI reference from this list.
        /// </summary>
        /// <returns>Array of FPGA VI references previously opened in TestStand and passed into PinMap. Any sessions that were initialized outside of TestStand will have a null FPGA VI reference</returns>
        public ulong[] GetFPGAVIReferences()
        {
            // Union removes duplicate reference values, so a reference shared by an FPGA
            // instrument and a model-based instrument appears once. Order follows FPGA instruments
            // first.
            return GetFPGAInstrumentFPGAVIReferences().Union(GetModelBasedInstrumentFPGAVIReferences()).ToArray();
        }
        #endregion
        #region GetNIDmmSessions

        /// <summary>
        /// Returns the IviDmm session numbers found in the pin map for this pin map context.
        /// This function can be used if the session number for each NIDmm instrument is needed.
        /// </summary>
        /// <returns>Array of NIDmm session numbers</returns>
        public ulong[] GetNIDmmSessions()
        {
            return InternalGetAllSessionData("niDMM");
        }
        #endregion
        #region GetNIScopeSessions

        /// <summary>
        /// Returns the IviScope session references found in the pin map for this pin map context.
        /// This function can be used if the session reference for each NIScope instrument is needed.
        /// </summary>
        /// <returns>Array of NIScope session references</returns>
        public ulong[] GetNIScopeSessions()
        {
            return InternalGetAllSessionData("niScope");
        }
        #endregion
        #region GetNIFGenSessions

        /// <summary>
        /// Returns the IviFGen session references found in the pin map for this pin map context.
        /// This function can be used if the session reference for each NIFGen instrument is needed.
        /// </summary>
        /// <returns>Array of NIFGen session references</returns>
        public ulong[] GetNIFGenSessions()
        {
            return InternalGetAllSessionData("niFGen");
        }
        #endregion
        #region GetNIDAQmxTasks

        /// <summary>
        /// Returns an array of the DAQmx task handles (IviDAQmxTaskHandle) found in the pin map for this pin map context.
        /// This function can be used if the task handle for each NIDAQmx instrument is needed.
        /// </summary>
        /// <returns>Array of NIDAQmx task handles</returns>
        public object[] GetNIDAQmxTasks(string taskType)
        {
            return InternalGetAllTaskData(taskType);
        }
        #endregion
        #region NIRelayDriver

        #region GetNIRelayDriverSessions

        /// <summary>
        /// Returns an array of the NIRelayDriver session references found in the pin map for this pin map context.
        /// This function can be used if the session references for each NIRelayDriver instrument is needed.
        /// </summary>
        /// <returns>Array if NIRelayDriver session references</returns>
        public ulong[] GetNIRelayDriverSessions()
        {
            return InternalGetAllSessionData("niRelayDriver");
        }
        #endregion
        #endregion
        #endregion
    }
}

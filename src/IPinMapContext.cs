namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// The pin map context that a test program works through: queries of the pin map, instrument sessions,
    /// site and global data, publishing, data reshaping, specs, alarms and reports.
    /// </summary>
    public interface IPinMapContext
    {
        /// <summary>
        /// Gets the alarms interface of the context's instruments.
        /// </summary>
        IAlarmsInterface AlarmsInterface { get; }

        /// <summary>
        /// Gets a value indicating whether the context is in offline mode.
        /// </summary>
        bool IsInOfflineMode { get; }

        /// <summary>
        /// Throws a PinMapException exception.
        /// </summary>
        void ReportError(PinMapErrorCode errorCode, params string[] parameters);

        /// <summary>
        /// Returns a IPinMapContext object for each site in the context.
        /// </summary>
        IPinMapContext[] GetSitePinMapContexts();

        /// <summary>
        /// Returns a IPinMapContext object for the specified sites.
        /// </summary>
        IPinMapContext GetPinMapContextWithSites(int[] siteNumbers);

        /// <summary>
        /// Returns the value of the specified spec.
        /// </summary>
        double GetSpecValue(string namespacedSymbol);

        /// <summary>
        /// Returns the value of the specified spec in double or an exception if the spec value is not found.
        /// </summary>
        double[] GetSpecValues(params string[] namespacedSymbols);

        /// <summary>
        /// Returns the site data of any type.
        /// </summary>
        object[] GetSiteData(string dataId);

        /// <summary>
        /// Returns the site data in an array indexed by Sites.
        /// </summary>
        T[] GetSiteData<T>(string dataId);

        /// <summary>
        /// This function saves site data of any type.
        /// </summary>
        void SetSiteData(string dataId, object[] data);

        /// <summary>
        /// This function saves site data of any type.
        /// </summary>
        void SetSiteData(string dataId, object[,] data);

        /// <summary>
        /// This function saves site data of any type.
        /// </summary>
        void SetSiteData<T>(string dataId, T[] data);

        /// <summary>
        /// Returns the global data of any type.
        /// </summary>
        object GetGlobalData(string dataId);

        /// <summary>
        /// Returns the global data of any type.
        /// </summary>
        T GetGlobalData<T>(string dataId);

        /// <summary>
        /// This function saves global data of any type.
        /// </summary>
        void SetGlobalData(string dataId, object data);

        /// <summary>
        /// This function returns whether data stored with the specified id exists for all sites.
        /// </summary>
        bool SiteDataExists(string dataId);

        /// <summary>
        /// This function returns whether global data stored with the specified ID exists.
        /// </summary>
        bool GlobalDataExists(string dataId);

        /// <summary>
        /// This function returns the pin names that connect to an instrument type and support a functional capability out of the provided pin names.
        /// </summary>
        string[] FilterPinsByInstrumentType(string[] pins, string instrumentTypeId, string capability);

        /// <summary>
        /// This function returns the DUT and system pin names that matches the specified instrument type and capability for all sites in a context.
        /// </summary>
        void GetPinNames(string instrumentTypeId, string capability, out string[] dutPinNames, out string[] systemPinNames);

        /// <summary>
        /// This function returns the SiteRelay and SystemRelay names that are defined for all sites in a context.
        /// </summary>
        void GetRelayNames(out string[] siteRelayNames, out string[] systemRelayNames);

        /// <summary>
        /// This function returns RelayNames that are in the specified RelayNamespace and RelayGroup.
        /// </summary>
        string[] GetRelaysInRelayGroups(string[] relayGroups);

        /// <summary>
        /// Given a relay configuration name, separates relays in open and closed states and provides this data in the form of arrays that contain open and closed sessions, relay names for open and closed relays, and relay actions to close or open the relay.
        /// </summary>
        void GetRelayDriverSessionsFromRelayConfiguration(string configurationName, out ulong[] sessionsForRelaysInOpenState, out string[] niSwitchRelayNamesForRelaysInOpenState, out ulong[] sessionsForRelaysInClosedState, out string[] niSwitchRelayNamesForRelaysInClosedState);

        /// <summary>
        /// This function returns the relay driver session containing the specified relays and the int array containing NISwitchRelayAction enum members corresponding to the open or close action of each specified relay The relay AI is the second one that is need in an NISwitchs session for opening and closing two AI on the same switch.
        /// </summary>
        void GetRelayDriverSessionsFromRelays(string[] relayNames, int[] switchRelayActionsAsIntegerArray, out ulong[] sessionsForRelaysInOpenState, out string[] niSwitchRelayNamesForRelaysInOpenState, out ulong[] sessionsForRelaysInClosedState, out string[] niSwitchRelayNamesForRelaysInClosedState);

        /// <summary>
        /// This function throws a PinMapException stating that the capability you are trying to use is not found.
        /// </summary>
        void ReportUnsupportedCapability(string capability);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a one dimensional array.
        /// </summary>
        double[] ExtractPinData(string instrumentTypeId, double[] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a one dimensional array.
        /// </summary>
        bool[] ExtractPinData(string instrumentTypeId, bool[] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a jagged array.
        /// </summary>
        double[] ExtractPinData(string instrumentTypeId, double[][] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a jagged array.
        /// </summary>
        bool[] ExtractPinData(string instrumentTypeId, bool[][] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a two dimensional array.
        /// </summary>
        double[] ExtractPinData(string instrumentTypeId, double[,] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single pin from a set of data for multiple pins listed in a two dimensional array.
        /// </summary>
        bool[] ExtractPinData(string instrumentTypeId, bool[,] data, string[] pins, string pin);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        double[,] PerInstrumentToPerSiteData2D(string instrumentTypeId, double[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        bool[,] PerInstrumentToPerSiteData2D(string instrumentTypeId, bool[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        T[][] PerInstrumentToPerSiteDataJagged<T>(string instrumentTypeId, T[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        T[][] PerInstrumentToPerSiteData<T>(string instrumentTypeId, T[][] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        double[,] PerInstrumentToPerSiteData(string instrumentTypeId, double[,] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data (data associated with all the sites on an instrument) to per site data.
        /// </summary>
        bool[,] PerInstrumentToPerSiteData(string instrumentTypeId, bool[,] data, string[] pins);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a one dimensional array.
        /// </summary>
        double[] ExtractPinData(double[] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a one dimensional array.
        /// </summary>
        bool[] ExtractPinData(bool[] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a jagged array.
        /// </summary>
        double[] ExtractPinData(double[][] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a jagged array.
        /// </summary>
        bool[] ExtractPinData(bool[][] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a two dimensional array.
        /// </summary>
        double[] ExtractPinData(double[,] data, string[] pins, string pin);

        /// <summary>
        /// This method extracts data for an item associated with a single overall pin from a set of data for single pins across all instruments listed in a two dimensional array.
        /// </summary>
        bool[] ExtractPinData(bool[,] data, string[] pins, string pin);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        double[,] PerInstrumentToPerSiteData2D(double[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        bool[,] PerInstrumentToPerSiteData2D(bool[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        T[][] PerInstrumentToPerSiteDataJagged<T>(T[] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        T[][] PerInstrumentToPerSiteData<T>(T[][] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        double[,] PerInstrumentToPerSiteData(double[,] data, string[] pins);

        /// <summary>
        /// This method converts per instrument data to per site data.
        /// </summary>
        bool[,] PerInstrumentToPerSiteData(bool[,] data, string[] pins);

        /// <summary>
        /// Provides access to the collection of Site objects in context.
        /// </summary>
        System.Collections.Generic.ICollection<Site> Sites { get; }

        /// <summary>
        /// Provides access to the TesterConfiguration accessor for accessing tester metadata.
        /// </summary>
        TesterConfiguration TesterConfiguration { get; }

        /// <summary>
        /// Provides access to the measurement publisher.
        /// </summary>
        MeasurementPublisherBase MeasurementPublisher { get; }

        /// <summary>
        /// Provides the array of site numbers.
        /// </summary>
        int[] SiteNumbers { get; }

        /// <summary>
        /// Provides the array of site numbers.
        /// </summary>
        System.Collections.Generic.ICollection<int> SiteNumbersCollection { get; }

        /// <summary>
        /// Provides the full path of the PinMap file from which this pin map context was created.
        /// </summary>
        string PinMapPath { get; }

        /// <summary>
        /// Returns <see langword="true"/> if the PinMap file uses NIDCPower dot net session based NI-DCPower API.
        /// </summary>
        bool PinMapUsesNIDCPowerChannelGroups { get; }

        /// <summary>
        /// Provides the collection of absolute Digital Pattern Project Specifications File paths as specified in the PinMap file.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectSpecificationsFilePaths { get; }

        /// <summary>
        /// Provides the array of absolute Digital Pattern Project Specifications File paths as specified in the PinMap file.
        /// </summary>
        string[] GetDigitalPatternProjectSpecificationsFilePaths();

        /// <summary>
        /// Provides the collection of absolute Digital Pattern Project Levels File paths as specified in the PinMap file.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectLevelsFilePaths { get; }

        /// <summary>
        /// Provides the array of absolute Digital Pattern Project Levels File paths as specified in the PinMap file.
        /// </summary>
        string[] GetDigitalPatternProjectLevelsFilePaths();

        /// <summary>
        /// Provides the collection of absolute Digital Pattern Project Timing File paths as specified in the PinMap file.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectTimingFilePaths { get; }

        /// <summary>
        /// Provides the array of absolute Digital Pattern Project Timing File paths as specified in the PinMap file.
        /// </summary>
        string[] GetDigitalPatternProjectTimingFilePaths();

        /// <summary>
        /// Provides the collection of absolute Digital Pattern Project Pattern File paths as specified in the PinMap file.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectPatternFilePaths { get; }

        /// <summary>
        /// Provides the array of absolute Digital Pattern Project Pattern File paths as specified in the PinMap file.
        /// </summary>
        string[] GetDigitalPatternProjectPatternFilePaths();

        /// <summary>
        /// Provides the collection of Digital Pattern Project Pin Names mapped to absolute Source Waveform File paths as specified in the PinMap File.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectSourceWaveformFilePaths { get; }

        /// <summary>
        /// Provides the array of absolute Digital Pattern Project Source Waveform File paths as specified in the PinMap file.
        /// </summary>
        string[] GetDigitalPatternProjectSourceWaveformFilePaths();

        /// <summary>
        /// Provides the collection of Digital Pattern Project Pin Names mapped to absolute Capture Waveform File paths as specified in the PinMap File.
        /// </summary>
        System.Collections.Generic.ICollection<string> DigitalPatternProjectCaptureWaveformFilePaths { get; }

        /// <summary>
        /// Gets the digital pattern project capture waveform file paths.
        /// </summary>
        string[] GetDigitalPatternProjectCaptureWaveformFilePaths();

        /// <summary>
        /// Returns an array of the names of the NIDigitalPattern instruments configured for this context.
        /// </summary>
        string[] GetNIDigitalPatternInstrumentNames();

        /// <summary>
        /// Gets the NIDigitalPattern sessions, channel lists and site lists for the pins.
        /// </summary>
        void GetNIDigitalPatternSessions(string[] pins, out ulong[] sessions, out string[] channelLists, out string[] siteLists);

        /// <summary>
        /// Gets the NIDigitalPattern sessions, channel lists and site lists for the pin.
        /// </summary>
        void GetNIDigitalPatternSessions(string pin, out ulong[] sessions, out string[] channelLists, out string[] siteLists);

        /// <summary>
        /// Gets the single NIDigitalPattern session, channel list and site list for the pins.
        /// </summary>
        void GetNIDigitalPatternSession(string[] pins, out ulong session, out string channelList, out string siteList);

        /// <summary>
        /// Gets the single NIDigitalPattern session, channel list and site list for the pin.
        /// </summary>
        void GetNIDigitalPatternSession(string pin, out ulong session, out string channelList, out string siteList);

        /// <summary>
        /// Returns an array of the NIDigitalPattern session numbers found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIDigitalPatternSessions();

        /// <summary>
        /// Used to set the session number into a NIDigitalPattern instrument's data.
        /// </summary>
        void SetNIDigitalPatternSession(string instrumentName, ulong session);

        /// <summary>
        /// Publishes per-instrument pattern results of the pins as one Boolean result per site.
        /// </summary>
        void PublishPatternResults(string[] pins, string publishedDataId, bool[][] patternResults);

        /// <summary>
        /// Publishes per-instrument pattern results of the pins as one Boolean result per site.
        /// </summary>
        void PublishPatternResults(string[] pins, string publishedDataId, bool[,] patternResults);

        /// <summary>
        /// Publishes per-instrument pattern results of the pins as one Boolean result per site.
        /// </summary>
        void PublishPatternResults(string[] pins, string publishedDataId, bool[] patternResults);

        /// <summary>
        /// Turns per-instrument pattern results of the pins into one Boolean result per site.
        /// </summary>
        bool[] PerInstrumentToPerSitePatternResults(string[] pins, bool[,] patternResults);

        /// <summary>
        /// Turns per-instrument pattern results of the pins into one Boolean result per site.
        /// </summary>
        bool[] PerInstrumentToPerSitePatternResults(string[] pins, bool[][] patternResults);

        /// <summary>
        /// Turns per-instrument waveforms of the pins into per-site waveforms.
        /// </summary>
        UInt32[,] PerInstrumentToPerSiteWaveforms(string[] pins, uint[,,] instrumentWaveforms);

        /// <summary>
        /// Turns per-instrument waveforms of the pins into per-site waveforms.
        /// </summary>
        UInt32[][] PerInstrumentToPerSiteWaveforms(string[] pins, uint[][][] instrumentWaveforms);

        /// <summary>
        /// Turns per-site waveforms of the pins into per-instrument waveforms.
        /// </summary>
        UInt32[,,] PerSiteToPerInstrumentWaveforms(string[] pins, uint[,] perSiteWaveforms);

        /// <summary>
        /// Turns per-site waveforms of the pins into per-instrument waveforms.
        /// </summary>
        UInt32[][][] PerSiteToPerInstrumentWaveforms(string[] pins, uint[][] perSiteWaveforms);

        /// <summary>
        /// Gets the instrument names, channel group ids and channel lists of every instrument of the instrument type id.
        /// </summary>
        void GetAllInstrumentDefinitions(string instrumentTypeId, out string[] instrumentNames, out string[] channelGroupIds, out string[] channelLists);

        /// <summary>
        /// Returns an array of the names of the NIDCPower instruments configured for this context and the corresponding channel list.
        /// </summary>
        string[] GetNIDCPowerInstrumentNames(out string[] channelLists);

        /// <summary>
        /// Returns an array of the names of the NIDCPower instruments configured for this context.
        /// </summary>
        string[] GetNIDCPowerResourceStrings();

        /// <summary>
        /// Returns an array of the names of the NIHSDIO instruments configured for this context.
        /// </summary>
        string[] GetNIHSDIOInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIRFSA instruments configured for this context.
        /// </summary>
        string[] GetNIRFSAInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the niRFmx instruments configured for this context.
        /// </summary>
        string[] GetNIRFmxInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIRFSG instruments configured for this context.
        /// </summary>
        string[] GetNIRFSGInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIRFPM instruments configured for this context and the corresponding calibration file paths, iviswitch and fpga file paths.
        /// </summary>
        void GetNIRFPMInstrumentNames(out string[] instrumentNames, out string[] calibrationFilePaths, out string[] niIviSwitchNames, out string[] fpgaFilePaths);

        /// <summary>
        /// Returns the names of all the FPGA instruments configured for this context.
        /// </summary>
        void GetFPGAInstrumentNames(out string[] instrumentNames, out string[] fpgaFilePaths);

        /// <summary>
        /// Returns an array of the names of the NIDmm instruments configured for this context.
        /// </summary>
        string[] GetNIDmmInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIScope instruments configured for this context.
        /// </summary>
        string[] GetNIScopeInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIFGen instruments configured for this context.
        /// </summary>
        string[] GetNIFGenInstrumentNames();

        /// <summary>
        /// Returns an array of the names of the NIDAQmx tasks configured for this context given the task type passed in.
        /// </summary>
        string[] GetNIDAQmxTaskNames(string taskType, out string[] channelLists);

        /// <summary>
        /// Gets the switch names of the specified switch type.
        /// </summary>
        string[] GetSwitchNames(string switchTypeId);

        /// <summary>
        /// Gets the VirtualDevice names for the Switch Executive.
        /// </summary>
        string[] GetSwitchExecutiveVirtualDeviceNames();

        /// <summary>
        /// Returns an array of the names of the NIRelayDriver instruments configured for this context.
        /// </summary>
        string[] GetNIRelayDriverModuleNames();

        /// <summary>
        /// Gets the model-based instruments of the category and subcategory.
        /// </summary>
        IModelBasedInstrumentInstanceData[] GetModelBasedInstrumentNames(string category, string subcategory);

        /// <summary>
        /// Gets the properties of the model-based instrument.
        /// </summary>
        IModelBasedInstrumentPropertyList GetModelBasedInstrumentProperties(string instrumentName);

        /// <summary>
        /// Gets the resource properties of the model-based instrument.
        /// </summary>
        IModelBasedInstrumentResourcePropertyList[] GetModelBasedInstrumentResourceProperties(string instrumentName);

        /// <summary>
        /// Gets the resource names of the model-based instrument.
        /// </summary>
        string[] GetModelBasedInstrumentResourceNames(string instrumentName);

        /// <summary>
        /// Gets the session data, channel group ids and channel lists of every instrument of the instrument type id.
        /// </summary>
        void GetAllSessionData(string instrumentTypeId, out object[] sessionData, out string[] channelGroupIds, out string[] channelLists);

        /// <summary>
        /// Returns an array of the NIDCPower session references found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIDCPowerSessions();

        /// <summary>
        /// Returns true if sessions were created in a code module executing inside the LabVIEW development system.
        /// </summary>
        bool SessionsWereCreatedInCodeModuleExecutingInLabViewDevelopmentSystem(string instrumentTypeId);

        /// <summary>
        /// Returns a list of the NIHSDIO acquisition and generation sessions for this context.
        /// </summary>
        void GetNIHSDIOSessions(out ulong[] acquisitionSessions, out ulong[] generationSessions);

        /// <summary>
        /// Returns an array of session numbers (that are type void *) for the given switch type found in the pin map for this pin map context.
        /// </summary>
        object[] GetSwitchSessions(string switchTypeId);

        /// <summary>
        /// Get the session numbers for all switch executive virtual devices in the pin map context.
        /// </summary>
        ulong[] GetSwitchExecutiveSessions();

        /// <summary>
        /// Get the session numbers for a specific pin name and instrument type id.
        /// </summary>
        void GetSwitchExecutiveSessions(string pin, string instrumentTypeId, out IPinMapContext[] pinMapContexts, out ulong[] switchExecutiveVirtualDeviceSessions, out string[] routeNames);

        /// <summary>
        /// Returns the RFSA session numbers found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIRFSASessions();

        /// <summary>
        /// Returns an array of the RFmx instance handles found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIRFmxSessions();

        /// <summary>
        /// Returns the session numbers for the NIRFSG sessions found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIRFSGSessions();

        /// <summary>
        /// Returns the NIRFPM sessions found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIRFPMSessions();

        /// <summary>
        /// Returns an array of FPGA VI references in the pin map context of the FPGA VI reference tunnel associated with each FPGA session.
        /// </summary>
        ulong[] GetFPGAVIReferences();

        /// <summary>
        /// Returns the IviDmm session numbers found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIDmmSessions();

        /// <summary>
        /// Returns the IviScope session references found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIScopeSessions();

        /// <summary>
        /// Returns the IviFGen session references found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIFGenSessions();

        /// <summary>
        /// Returns an array of the DAQmx task handles (IviDAQmxTaskHandle) found in the pin map for this pin map context.
        /// </summary>
        object[] GetNIDAQmxTasks(string taskType);

        /// <summary>
        /// Returns an array of the NIRelayDriver session references found in the pin map for this pin map context.
        /// </summary>
        ulong[] GetNIRelayDriverSessions();

        /// <summary>
        /// Sets the session data of a channel group of an instrument of the instrument type id.
        /// </summary>
        void SetSessionData(string instrumentTypeId, string instrumentName, string channelGroupId, object sessionData);

        /// <summary>
        /// Assigns NI-DCPower session to map it to the specified instrument and channel in the TesterConfiguration.
        /// </summary>
        void SetNIDCPowerSession(string instrumentName, string channelId, ulong session);

        /// <summary>
        /// Assigns NI-DCPower session to map it to the specified instrument and channel in the TesterConfiguration.
        /// </summary>
        void SetNIDCPowerSession(string instrumentName, string channelId, ulong session, string[] alarmNames, ulong alarmSession);

        /// <summary>
        /// Assigns NI-DCPower session to map it to the resource string in the TesterConfiguration.
        /// </summary>
        void SetNIDCPowerSession(string resourceString, ulong session, string[] alarmNames, ulong alarmSession);

        /// <summary>
        /// Sets the NIScope session of the instrument.
        /// </summary>
        void SetNIScopeSession(string instrumentName, ulong session);

        /// <summary>
        /// Sets the NIHSDIO acquisition and generation sessions of the instrument.
        /// </summary>
        void SetNIHSDIOSessions(string instrumentName, ulong acquisitionSession, ulong generationSession);

        /// <summary>
        /// Sets the session of the switch of the switch type id.
        /// </summary>
        void SetSwitchSession(string switchTypeId, string switchName, object switchSession);

        /// <summary>
        /// Sets the switch executive session of the virtual device.
        /// </summary>
        void SetSwitchExecutiveSession(string switchExecutiveVirtualDeviceName, ulong switchExecutiveSession);

        /// <summary>
        /// Sets the NIRFSA session of the instrument.
        /// </summary>
        void SetNIRFSASession(string instrumentName, ulong instrumentSession);

        /// <summary>
        /// Sets the NIRFmx session of the instrument.
        /// </summary>
        void SetNIRFmxSession(string instrumentName, ulong instrumentSession);

        /// <summary>
        /// Sets the NIRFSG session of the instrument.
        /// </summary>
        void SetNIRFSGSession(string instrumentName, ulong instrumentSession);

        /// <summary>
        /// Sets the NIRFPM session of the instrument.
        /// </summary>
        void SetNIRFPMSession(string instrumentName, ulong instrumentSession);

        /// <summary>
        /// Sets the NIDmm session of the instrument.
        /// </summary>
        void SetNIDmmSession(string instrumentName, ulong instrumentSession);

        /// <summary>
        /// Sets the NIFGen session of the instrument.
        /// </summary>
        void SetNIFGenSession(string instrumentName, ulong session);

        /// <summary>
        /// Sets the FPGA VI reference of the instrument.
        /// </summary>
        void SetFPGAVIReference(string instrumentName, ulong fpgaVIReference);

        /// <summary>
        /// Sets the NIDAQmx task of the task name.
        /// </summary>
        void SetNIDAQmxTask(string taskName, object task);

        /// <summary>
        /// Sets the NIRelayDriver session of the relay driver module.
        /// </summary>
        void SetNIRelayDriverSession(string relayDriverName, ulong switchSession);

        /// <summary>
        /// Gets the single session data, channel group id and channel list of the instrument type id for the pins.
        /// </summary>
        void GetSessionData(string instrumentTypeId, string[] pins, out object sessionData, out string channelGroupId, out string channelList);

        /// <summary>
        /// Gets the session data, channel group ids and channel lists of the instrument type id for the pins.
        /// </summary>
        void GetSessionData(string instrumentTypeId, string[] pins, out object[] sessionData, out string[] channelGroupIds, out string[] channelLists);

        /// <summary>
        /// Gets the NIDCPower sessions and channel lists for the pin.
        /// </summary>
        void GetNIDCPowerSessions(string pin, out ulong[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the NIDCPower sessions and channel lists for the pins.
        /// </summary>
        void GetNIDCPowerSessions(string[] pins, out ulong[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the single NIDCPower session and channel list for the pin.
        /// </summary>
        void GetNIDCPowerSession(string pin, out ulong session, out string channelList);

        /// <summary>
        /// Gets the single NIDCPower session and channel list for the pins.
        /// </summary>
        void GetNIDCPowerSession(string[] pins, out ulong session, out string channelList);

        /// <summary>
        /// Gets the single NIDmm session for the pin.
        /// </summary>
        UInt64 GetNIDmmSession(string pin);

        /// <summary>
        /// Gets the NIDmm sessions for the pin.
        /// </summary>
        UInt64[] GetNIDmmSessions(string pin);

        /// <summary>
        /// Gets the NIDmm sessions for the pins.
        /// </summary>
        UInt64[] GetNIDmmSessions(string[] pins);

        /// <summary>
        /// Gets the NIFGen sessions and channel lists for the pin.
        /// </summary>
        void GetNIFGenSessions(string pin, out UInt64[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the single NIFGen session and channel list for the pin.
        /// </summary>
        void GetNIFGenSession(string pin, out UInt64 session, out string channelList);

        /// <summary>
        /// Gets the single NIFGen session and channel list for the pins.
        /// </summary>
        void GetNIFGenSession(string[] pins, out UInt64 session, out string channelList);

        /// <summary>
        /// Gets the NIFGen sessions and channel lists for the pins.
        /// </summary>
        void GetNIFGenSessions(string[] pins, out UInt64[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the single NIScope session and channel list for the pin.
        /// </summary>
        void GetNIScopeSession(string pin, out UInt64 session, out string channelList);

        /// <summary>
        /// Gets the NIScope sessions and channel lists for the pin.
        /// </summary>
        void GetNIScopeSessions(string pin, out UInt64[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the single NIScope session and channel list for the pins.
        /// </summary>
        void GetNIScopeSession(string[] pins, out UInt64 session, out string channelList);

        /// <summary>
        /// Gets the NIScope sessions and channel lists for the pins.
        /// </summary>
        void GetNIScopeSessions(string[] pins, out UInt64[] sessions, out string[] channelLists);

        /// <summary>
        /// Gets the NIHSDIO acquisition and generation sessions and channel lists for the pin.
        /// </summary>
        void GetNIHSDIOSessions(string pin, out UInt64[] acquisitionSessions, out UInt64[] generationSessions, out string[] channelLists);

        /// <summary>
        /// Gets the NIHSDIO acquisition and generation sessions and channel lists for the pins.
        /// </summary>
        void GetNIHSDIOSessions(string[] pins, out UInt64[] acquisitionSessions, out UInt64[] generationSessions, out string[] channelLists);

        /// <summary>
        /// Gets the single NIHSDIO acquisition and generation session and channel list for the pin.
        /// </summary>
        void GetNIHSDIOSession(string pin, out UInt64 acquisitionSession, out UInt64 generationSession, out string channelList);

        /// <summary>
        /// Gets the single NIHSDIO acquisition and generation session and channel list for the pins.
        /// </summary>
        void GetNIHSDIOSession(string[] pins, out UInt64 acquisitionSession, out UInt64 generationSession, out string channelList);

        /// <summary>
        /// Gets the per-site contexts, switch sessions and switch routes of the switch type id for the pin.
        /// </summary>
        void GetSwitchSessions(string switchTypeId, string pin, out IPinMapContext[] pinMapContexts, out object[] switchSessions, out string[] switchRoutes);

        /// <summary>
        /// Gets the single NIRFSA session and port for the pin.
        /// </summary>
        ulong GetNIRFSASession(string pin, out string port);

        /// <summary>
        /// Gets the NIRFSA sessions and ports for the pin.
        /// </summary>
        ulong[] GetNIRFSASessions(string pin, out string[] ports);

        /// <summary>
        /// Gets the single de-embedding file path and orientation of the NIRFSA connection of the pin.
        /// </summary>
        void GetNIRFSADeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation);

        /// <summary>
        /// Gets the de-embedding file paths and orientations of the NIRFSA connections of the pin.
        /// </summary>
        void GetNIRFSADeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the single NIRFSG session and port for the pin.
        /// </summary>
        ulong GetNIRFSGSession(string pin, out string port);

        /// <summary>
        /// Gets the NIRFSG sessions and ports for the pin.
        /// </summary>
        ulong[] GetNIRFSGSessions(string pin, out string[] ports);

        /// <summary>
        /// Gets the single de-embedding file path and orientation of the NIRFSG connection of the pin.
        /// </summary>
        void GetNIRFSGDeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation);

        /// <summary>
        /// Gets the de-embedding file paths and orientations of the NIRFSG connections of the pin.
        /// </summary>
        void GetNIRFSGDeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the single NIRFmx session and port for the pin.
        /// </summary>
        ulong GetNIRFmxSession(string pin, out string port);

        /// <summary>
        /// Gets the NIRFmx sessions and ports for the pin.
        /// </summary>
        ulong[] GetNIRFmxSessions(string pin, out string[] ports);

        /// <summary>
        /// Gets the single de-embedding file path and orientation of the NIRFmx connection of the pin.
        /// </summary>
        void GetNIRFmxDeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation);

        /// <summary>
        /// Gets the de-embedding file paths and orientations of the NIRFmx connections of the pin.
        /// </summary>
        void GetNIRFmxDeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the per-site contexts, NIRFPM sessions, port lists and de-embedding data for the DUT pin.
        /// </summary>
        void GetNIRFPMSessions(string pin, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the NIRFPM session, port list and de-embedding data for the system pin.
        /// </summary>
        void GetNIRFPMSession(string systemPin, out ulong session, out string portList, out string deembeddingFilePath, out int deembeddingOrientation);

        /// <summary>
        /// Gets the per-site contexts, NIRFPM sessions, port lists and de-embedding data for the two DUT pins.
        /// </summary>
        void GetNIRFPMSessions(string pin1, string pin2, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[] portLists1, out string[] portLists2, out string[] deembeddingFilePaths1, out string[] deembeddingFilePaths2, out int[] deembeddingOrientations1, out int[] deembeddingOrientations2);

        /// <summary>
        /// Gets the per-site contexts, NIRFPM sessions, port lists and de-embedding data for the DUT pins.
        /// </summary>
        void GetNIRFPMSessions(string[] pins, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[,] portList, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations);

        /// <summary>
        /// Gets the per-site contexts, NIRFPM sessions, port lists and de-embedding data for the DUT pins.
        /// </summary>
        void GetNIRFPMSessions(string[] pins, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[][] portList, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations);

        /// <summary>
        /// Gets the NIRFPM sessions, port lists and de-embedding data for the system pins.
        /// </summary>
        void GetNIRFPMSessions(string[] systemPins, out ulong[] sessions, out string[] portList, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the NIRFPM sessions, port lists and de-embedding data of every DUT pin in the context.
        /// </summary>
        void GetNIRFPMDeembeddingDataForDutPins(out ulong[,] sessions, out string[,] portLists, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations);

        /// <summary>
        /// Gets the NIRFPM sessions, port lists and de-embedding data of every DUT pin in the context.
        /// </summary>
        void GetNIRFPMDeembeddingDataForDutPins(out ulong[][] sessions, out string[][] portLists, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations);

        /// <summary>
        /// Gets the NIRFPM sessions, port lists and de-embedding data of every system pin in the context.
        /// </summary>
        void GetNIRFPMDeembeddingDataForSystemPins(out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

        /// <summary>
        /// Gets the single FPGA VI reference for the pin.
        /// </summary>
        ulong GetFPGAVIReference(string pin);

        /// <summary>
        /// Gets the FPGA VI references for the pin.
        /// </summary>
        ulong[] GetFPGAVIReferences(string pin);

        /// <summary>
        /// Gets the single NIDAQmx task and channel list for the pin.
        /// </summary>
        void GetNIDAQmxTask(string pin, out object task, out string channelList);

        /// <summary>
        /// Gets the single NIDAQmx task and channel list for the pins.
        /// </summary>
        void GetNIDAQmxTask(string[] pins, out object task, out string channelList);

        /// <summary>
        /// Gets the NIDAQmx tasks and channel lists for the pin.
        /// </summary>
        void GetNIDAQmxTasks(string pin, out object[] tasks, out string[] channelLists);

        /// <summary>
        /// Gets the NIDAQmx tasks and channel lists for the pins.
        /// </summary>
        void GetNIDAQmxTasks(string[] pins, out object[] tasks, out string[] channelLists);

        /// <summary>
        /// Gets the single NIRelayDriver session and NI-Switch relay names for the relay.
        /// </summary>
        void GetNIRelayDriverSession(string relay, out ulong niSwitchSession, out string niSwitchRelayNames);

        /// <summary>
        /// Gets the single NIRelayDriver session and NI-Switch relay names for the relays.
        /// </summary>
        void GetNIRelayDriverSession(string[] relays, out ulong niSwitchSession, out string niSwitchRelayNames);

        /// <summary>
        /// Gets the NIRelayDriver sessions and NI-Switch relay names for the relay.
        /// </summary>
        void GetNIRelayDriverSessions(string relay, out ulong[] niSwitchSessions, out string[] niSwitchRelayNames);

        /// <summary>
        /// Gets the NIRelayDriver sessions and NI-Switch relay names for the relays.
        /// </summary>
        void GetNIRelayDriverSessions(string[] relays, out ulong[] niSwitchSessions, out string[] niSwitchRelayNames);

        /// <summary>
        /// Throws a PinMapArgumentException saying that the array parameter is invalid.
        /// </summary>
        void ReportInvalidArray(string parameterName, string elementType);

        /// <summary>
        /// Throws a PinMapArgumentException saying that the lengths of the two array parameters are incompatible.
        /// </summary>
        void ReportIncompatibleArrayLengths(string arrayParameterName1, string arrayParameterName2);

        /// <summary>
        /// Throws a PinMapArgumentException saying that the time to wait is invalid.
        /// </summary>
        void ReportInvalidTimeToWait(string parameterName);

        /// <summary>
        /// Throws a PinMapException saying that the driver was not found.
        /// </summary>
        void ReportMissingDriver(string driverName);

        /// <summary>
        /// Gets one NIHSDIO channel mask per site for the pins, which must be on one instrument.
        /// </summary>
        void GetNIHSDIOChannelMasks(string[] pins, out uint[] masks);

        /// <summary>
        /// Gets the NIHSDIO channel masks per instrument and site for the pins.
        /// </summary>
        void GetNIHSDIOChannelMasks(string[] pins, out uint[,] masks);

        /// <summary>
        /// Gets the NIHSDIO channel masks per instrument and site for the pins.
        /// </summary>
        void GetNIHSDIOChannelMasks(string[] pins, out uint[][] masks);

        /// <summary>
        /// Gets the channel group and channel index of each pin on each site.
        /// </summary>
        void GetChannelGroupAndChannelIndex(string[] pins, out int[] numberOfPinsPerChannelGroup, out int[,] channelGroupIndices, out int[,] channelIndices);

        /// <summary>
        /// Gets the channel group and channel index of the pin on the site within the query of the pins.
        /// </summary>
        void GetChannelGroupAndChannelIndex(string[] pins, string pin, int siteNumber, out int channelGroupIndex, out int channelIndex);

        /// <summary>
        /// Gets the channel group and channel index of each pin on each site for the instrument type id.
        /// </summary>
        void GetChannelGroupAndChannelIndex(string instrumentTypeId, string[] pins, out int[] numberOfPinsPerChannelGroup, out int[,] channelGroupIndices, out int[,] channelIndices);

        /// <summary>
        /// Gets the channel group and channel index of the pin on the site within the query of the pins for the instrument type id.
        /// </summary>
        void GetChannelGroupAndChannelIndex(string instrumentTypeId, string[] pins, string pin, int siteNumber, out int channelGroupIndex, out int channelIndex);

        /// <summary>
        /// Gets the NI-5530 RF port module names and calibration file paths.
        /// </summary>
        void GetNI5530RFPortModuleNames(out string[] ni5530RFPortModuleNames, out string[] calibrationFilePaths);

        /// <summary>
        /// Sets the session and calibration session of the NI-5530 RF port module.
        /// </summary>
        void SetNI5530RFPortModuleSession(string ni5530RFPortModuleName, ulong ni5530RFPortModuleSession, ulong calibrationSession);

        /// <summary>
        /// Gets the sessions and calibration sessions of every NI-5530 RF port module in the context.
        /// </summary>
        void GetNI5530RFPortModuleSessions(out ulong[] ni5530RFPortModuleSessions, out ulong[] calibrationSessions);

        /// <summary>
        /// Gets the per-site contexts, NI-5530 RF port module sessions, calibration sessions and RF channels for the pin.
        /// </summary>
        void GetNI5530RFPortModuleSessions(string pin, out IPinMapContext[] pinMapContexts, out ulong[] ni5530RFPortModuleSessions, out ulong[] calibrationSessions, out string[] ni5530RFChannel1, out string[] ni5530RFChannel2);

        /// <summary>
        /// Gets the pin index of each channel of the single DAQmx analog output task, for the same data on all sites.
        /// </summary>
        void GetDAQmxAnalogOutputDataIndexesForSingleTaskWithSameDataForAllSites(string[] pinNames, int samplesPerPinArrayLength, string parameterName, out int[] channelPinIndexes);

        /// <summary>
        /// Gets the pin index of each channel of each DAQmx analog output task, for the same data on all sites.
        /// </summary>
        void GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithSameDataForAllSites(string[] pinNames, int samplesPerPinArrayLength, string parameterName, out int[,] perTaskChannelPinIndexes, out int[] numberOfChannelsPerTask);

        /// <summary>
        /// Gets the site and pin index of each channel of the single DAQmx analog output task, for different data on each site.
        /// </summary>
        void GetDAQmxAnalogOutputDataIndexesForSingleTaskWithDifferentDataForEachSite(string[] pinNames, int samplesPerSiteArrayLength, int samplesPerPinArrayLength, string parameterName, out int[] channelSiteIndexes, out int[] channelPinIndexes);

        /// <summary>
        /// Gets the site and pin index of each channel of each DAQmx analog output task, for different data on each site.
        /// </summary>
        void GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithDifferentDataForEachSite(string[] pinNames, int samplesPerSiteArrayLength, int samplesPerPinArrayLength, string parameterName, out int[,] perTaskChannelSiteIndexes, out int[,] perTaskChannelPinIndexes, out int[] numberOfChannelsPerTask);

        /// <summary>
        /// Creates an array of attributes for a single analog output pin.
        /// </summary>
        T[,] CreateMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[] samples, string pinName, T idleValue);

        /// <summary>
        /// Creates an array of attributes for an array of analog output pins.
        /// </summary>
        T[,] CreateMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][] samplesPerPin, string[] pinNames, T idleValue);

        /// <summary>
        /// Creates an array of attributes for an analog output pin.
        /// </summary>
        T[][,] CreateMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[] samples, string pinName, T idleValue);

        /// <summary>
        /// Creates an array of attributes for an array of analog output pins.
        /// </summary>
        T[][,] CreateMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][] samplesPerPin, string[] pinNames, T idleValue);

        /// <summary>
        /// Creates an array of attributes for a single analog output pin.
        /// </summary>
        T[,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][] samplesPerSite, string pinName, T idleValue);

        /// <summary>
        /// Creates an array of attributes for multiple single analog output pins.
        /// </summary>
        T[,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][][] samplesPerSitePerPin, string[] pinNames, T idleValue);

        /// <summary>
        /// Creates an array of attributes for a single analog output pin.
        /// </summary>
        T[][,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][] samplesPerSite, string pinName, T idleValue);

        /// <summary>
        /// Creates an array of attributes multiple analog output pins.
        /// </summary>
        T[][,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][][] samplesPerSitePerPin, string[] pinNames, T idleValue);

        /// <summary>
        /// Do not use.
        /// </summary>
        T[][] CreateMultisiteDataForAnalogOutputSingleTask<T>(T[][] perPinData, string[] pins, T idleValue);

        /// <summary>
        /// Do not use.
        /// </summary>
        T[][][] CreateMultisiteDataForAnalogOutputMultipleTask<T>(T[][] perPinData, string[] pins, T idleValue);

        /// <summary>
        /// Do not use.
        /// </summary>
        T[][] CreatePerSiteMultisiteDataForAnalogOutputSingleTask<T>(T[][] sitePinData, string[] pins, T idleValue);

        /// <summary>
        /// Do not use.
        /// </summary>
        T[][][] CreatePerSiteMultisiteDataForAnalogOutputMultipleTask<T>(T[][] sitePinData, string[] pins, T idleValue);

        /// <summary>
        /// Do not use.
        /// </summary>
        object[] CreateMultisiteDataForAnalogOutput(object[] perPinData, string pin, object idleValue, out int numberOfChannelsInTask);

        /// <summary>
        /// Do not use.
        /// </summary>
        object[] CreateMultisiteDataForAnalogOutput(object[] perPinData, string[] pins, object idleValue, out int numberOfChannelsInTask);

        /// <summary>
        /// Do not use.
        /// </summary>
        object[] CreatePerSiteMultisiteDataForAnalogOutput(object[] sitePinData, string pin, object idleValue, out int numberOfChannelsInTask);

        /// <summary>
        /// Do not use.
        /// </summary>
        object[] CreatePerSiteMultisiteDataForAnalogOutput(object[] sitePinData, string[] pins, object idleValue, out int numberOfChannelsInTask);

        /// <summary>
        /// Gets the supported alarm names.
        /// </summary>
        string[] GetSupportedAlarmNames(string resourceString);

        /// <summary>
        /// Gets the NI-DC Power alarm session associated with the specified NI-DC Power session.
        /// </summary>
        ulong GetNIDCPowerAlarmSession(ulong dcPowerSession);

        /// <summary>
        /// Gets the limit failed to limit range interpolated alarms for this context.
        /// </summary>
        IList<IAlarmSessionInformation> GetNIDCPowerAlarms();

        /// <summary>
        /// Gets the NI-DC Power stale alarm sessions.
        /// </summary>
        ulong[] GetNIDCPowerStaleAlarmSessions();

        /// <summary>
        /// Gets the alarm sessions.
        /// </summary>
        void GetAlarmSessions(string[] pins, string alarmNameList, out ulong[] alarmSessions, out string[] channelLists, out string[] alarmNameLists);

        /// <summary>
        /// Gets the name of the instrument and channel for the specified pin on the single site in this context.
        /// </summary>
        void GetInstrumentNameAndChannelForPinOnSingleSite(string pinName, out string instrumentName, out string channelOrPort);

        /// <summary>
        /// Gets the instrument names and ChannelsOrPorts for the specified pins on all sites in this context.
        /// </summary>
        void GetInstrumentNamesAndChannelsForPins(string instrumentTypeId, string[] pinNames, out string[] instrumentNames, out string[] channelsOrPorts, out string[] sitePinLists);

        /// <summary>
        /// Gets the relay driver names and/or NI-Switch relay names for the specified relays on all sites in this context.
        /// </summary>
        void GetRelayDriverNamesAndNISwitchRelayNamesForRelays(string[] relayNames, out string[] relayDriverNames, out string[] niSwitchRelayNames, out string[] siteRelayLists);

        /// <summary>
        /// Publishes a set of measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes a set of measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, double[,] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, double[][] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, double[,] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, double[][] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, bool[,] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string pin, string publishedDataId, bool[][] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, bool[,] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string[] pins, string publishedDataId, bool[][] measurements);

        /// <summary>
        /// Publishes a set of measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes a set of measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, double[,] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, double[][] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[,] measurements);

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[][] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[,] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[][] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[,] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[][] measurements);

        /// <summary>
        /// Publishes a set of pin names.
        /// </summary>
        void PublishPinNamesForHistoryRamCycleInformation(string[] pins, string publishedDataId, string[] pinNames);

        /// <summary>
        /// Publishes history RAM cycle information for the pins.
        /// </summary>
        void PublishHistoryRamCycleInformation(string[] pins, string publishedDataId, int sessionIndex, int siteIndex, string patternName, string timeSetName, Int64 vectorNumber, Int64 cycleNumber, NIDigitalPinState[,] expectedPinStates, NIDigitalPinState[,] actualPinStates, bool[,] perPinPassFail);

        /// <summary>
        /// Publishes history RAM cycle information for the pins.
        /// </summary>
        void PublishHistoryRamCycleInformation(string[] pins, string publishedDataId, int sessionIndex, int siteIndex, string patternName, string timeSetName, Int64 vectorNumber, Int64 cycleNumber, NIDigitalPinState[][] expectedPinStates, NIDigitalPinState[][] actualPinStates, bool[][] perPinPassFail);

        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        void Publish(string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        void Publish(string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        void Publish(string publishedDataId, string[] measurements);

        /// <summary>
        /// Publishes double measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, double[] measurements);

        /// <summary>
        /// Publishes Boolean measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, bool[] measurements);

        /// <summary>
        /// Publishes strings to the same pin, where different sites can use different measurements.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, string[] measurements);

        /// <summary>
        /// Publishes a single double measurement to the pin being used by the active site.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, double measurement);

        /// <summary>
        /// Publishes a single Boolean measurement to the pin being used by the active site.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, bool measurement);

        /// <summary>
        /// Publishes a single string measurement to the pin being used by the active site.
        /// </summary>
        void PublishPerSite(string pin, string publishedDataId, string measurement);

        /// <summary>
        /// Publishes a set of double measurements to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, double[] measurements);

        /// <summary>
        /// Publishes a set of Boolean measurements to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, bool[] measurements);

        /// <summary>
        /// Publishes a set of string measurements to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, string[] measurements);

        /// <summary>
        /// Publishes a double measurement to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, double measurement);

        /// <summary>
        /// Publishes a Boolean measurement to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, bool measurement);

        /// <summary>
        /// Publishes a string measurement to a TestStand variable, where different sites can use different measurements.
        /// </summary>
        void PublishToTestStandVariablePerSite(string expression, string measurement);

        /// <summary>
        /// Returns a set of measurements of type double.
        /// </summary>
        double[] GetPublishedDataAsDoubles(string publishedDataId, string pin);

        /// <summary>
        /// Gets perpin signal data published from system, in Boolean.
        /// </summary>
        bool[] GetInputDataBoolean(string pin, string inputDataId);

        /// <summary>
        /// Gets per-pin signal data published from system, in double.
        /// </summary>
        double[] GetInputDataDouble(string pin, string inputDataId);

        /// <summary>
        /// Gets per-pin signal data published from system, in string.
        /// </summary>
        string[] GetInputDataString(string pin, string inputDataId);

        /// <summary>
        /// Takes a snapshot of the sessions, alarm registrations, global data and site data of this context's pin map.
        /// </summary>
        ChannelMapRuntimeState GetRuntimeState();

        /// <summary>
        /// Puts back the sessions, then the global and site data, of a snapshot taken from a context of the same pin map.
        /// </summary>
        void ApplyRuntimeState(ChannelMapRuntimeState runtimeState);
    }
}

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Arguments for <see cref="PinMapContext.CreatePinMapContext(PinMapContextCreationArguments)">PinMapContext.CreatePinMapContext Method</see>.
    /// </summary>
    /// <returns>None</returns>
    /// <remarks>
    /// The SiteNumbers and the PinNames will indirectly define the device's PinMap.<br/><br/>
    /// The MeasurementPublisher will, by default, print all measurement results to Standard Out.
    /// You can override this by creating and providing your own derived type of MeasurementPublisherBase
    /// and overriding MeasurementPublisherBase's methods to do whatever you want.<br/><br/>
    /// The Specs will, by default, be an EmptySpecsAccessor, which holds no specs.
    /// You can override this method by creating and providing your own derived type of SpecsAccessorBase
    /// and overriding SpecsAccessorBase's methods to return whatever data you want.<br/><br/>
    /// Usually you will want to construct the PinMapContextCreationArguments instance via its member initializer
    /// on the call to CreatePinMapContext or by assigning each member one at a time rather than using any of the available constructors.
    /// If you choose to use a constructor you can optionaly override any of the member initializers by using a subsequent
    /// member initializer block on top of the constructor call.
    /// </remarks>
    /// <example>
    /// This example shows how to set up a vanilla PinMapContext using all of the PinMap Frameworks
    /// default options. See the remarks above for detailed infomation about how to override any of the defaults.
    /// <code>
    /// IPinMapContext pinMapContext = PinMapContext.CreatePinMapContext(new PinMapContextCreationArguments
    /// {
    ///     SiteNumbers = new[] { 0, 1 },
    ///     PinNames = new[] { "DCPin1", "DCPin2" },
    /// });
    /// </code>
    /// <seealso cref="_Examples_Json_Specs_Create_From_Model">Creating Specs from Json for the Vanilla PinMapContext</seealso>
    /// <seealso cref="_Examples_Csv_Specs_Create_From_Model">Creating Specs from Csv for the Vanilla PinMapContext</seealso>
    /// <seealso cref="_Examples_Customize_The_Pin_Map">Customizing the PinMap</seealso>
    /// <seealso cref="_Examples_Customize_The_Specs">Customizing the Specifications for the DUT</seealso>
    /// <seealso cref="_Examples_Interact_With_External_Programs">Interacting with Non TestStand Test Programs</seealso>
    /// </example>
    public class PinMapContextCreationArguments
    {
        /// <summary>
        /// Gets or sets the enumeration of all relevant SiteNumber values in use by your test program.<br/><br/>
        /// <b>This member is required.</b>
        /// </summary>
        public IEnumerable<int>? SiteNumbers { get; set; }

        /// <summary>
        /// Gets or sets the enumeration of Pin names your initial implementation
        /// plans on interacting with that your test program places on either the Load Board or inside an
        /// instrument. See <a href="HowTo.html#_Examples_Customize_The_Pin_Map">Customizing the PinMap</a> for more details.<br/><br/>
        /// <b>This member is optional and will default to null.</b>
        /// </summary>
        public IEnumerable<string>? PinNames { get; set; }

        /// <summary>
        /// Gets or sets the enumeration of the site relay and system relay names to use.
        /// <br/><br/>
        /// <b>This member is optional and will default to null.</b>
        /// </summary>
        public IEnumerable<string>? RelayNames { get; set; }

        /// <summary>
        /// Gets or sets an instance of a fully instantiated MeasurementPublisherBase derived type
        /// capable of publishing <see cref="IPinMapMeasurement">IPinMapMeasurements</see>.<br/><br/>
        /// <b>This member is optional and will default to an EmptyMeasurementPublisher that prints each result to Standard Out.</b><br/><br/>
        /// See the <see href="HowTo.html#_Examples_Integrate_With_VIPM">How To Doc</see> if you want to customize the format of the MeasurementPublisher.
        /// </summary>
        public MeasurementPublisherBase? MeasurementPublisher { get; set; }

        /// <summary>
        /// Gets or sets an instance of a fully instantiated SpecsAccessorBase derived type
        /// capable of supplying Pin Map Specs and Pin Map Measurement Unit Specs
        /// to the PinMapContext.<br/><br/>
        /// <b>This member is optional and will default to an instance of an EmptySpecsAccessor, which holds no specs.</b><br/><br/>
        /// See the <see href="HowTo.html#_Examples_Customize_The_Specs">How To Doc</see> if you want to customize the Spec file format.
        /// </summary>
        public SpecsAccessorBase? Specs { get; set; }

        /// <summary>
        /// Gets or sets an instance of a fully instantiated DigitalPatternProjectFilesBase derived type
        /// capable of supplying the paths to all Digital Pattern Instrument projects the system is aware of on disk.<br/><br/>
        /// <b>This member is optional and will default to an instance of an EmptyDigitalPatternProjectFiles which
        /// supplies an empty enumeration of paths.</b>
        /// </summary>
        public DigitalPatternProjectFilesBase? DigitalPatternProjectFiles { get; set; }

        /// <summary>
        /// Gets or sets a Boolean indicating System Checkout usage. When set to false, PXIe-4147 driver
        /// and subsequent power sequencing is disabled. To use PinMap Framework with Semiconductor Test System (STS)
        /// after System Checkout level 4, this property must always be set to false.
        /// When used with STS, this property cannot be set to true.<br/><br/>
        /// <b>This member is optional and will default to false.</b>
        /// </summary>
        public bool OfflineMode { get; set; }

        /// <summary>
        /// Gets or sets a Boolean indicating that the code module using PinMap is running in the LabVIEW development system.<br/><br/>
        /// <b>This member is optional and will default to false.</b>
        /// </summary>
        public bool ExecutingCodeModuleInLabViewDevelopmentSystem { get; set; }

        /// <summary>
        /// Gets or sets an instance of a fully instantiated PinMapErrorMessageInformation.<br/><br/>
        /// <b>This member is optional and will default to null.</b>
        /// </summary>
        public PinMapErrorMessageInformation? ErrorMessageInformation { get; set; }
    }
}

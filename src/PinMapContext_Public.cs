using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <content>
    /// <para type="description">Public interface for the PinMapContext class.</para>
    /// </content>
    public partial class PinMapContext : IPinMapContext
    {
        #region General Tasks

        /// <summary>
        /// Returns the niDAQmx driver session of every channel group that is in this context and
        /// that has an open session. An empty or null taskType matches every task type. Otherwise
        /// only groups whose task type equals taskType are kept, using a case-sensitive match.
        /// </summary>
        private object[] InternalGetAllTaskData(string taskType)
        {
            var AllChannelGroups = new List<ChannelGroupInformation>();

            foreach (var channelGroup in State.ChannelMap.TesterConfiguration.GetChannelGroups("niDAQmx"))
            {
                // The instrument of each niDAQmx channel group is cast to NIDAQmxTask before the
                // session and context checks run.
                var daqTask = (NIDAQmxTask)channelGroup.Instrument;
                // Groups with no open niDAQmx session, or with no part in this context, are left
                // out entirely.
                if (channelGroup.GetDriverSession("niDAQmx") != null && ChannelGroupIsInThisContext(channelGroup))
                {
                    // String.IsNullOrEmpty is tested after Equals. TaskType is the receiver of
                    // Equals, so a null taskType argument still reaches the empty check.
                    if (daqTask.TaskType.Equals(taskType) || String.IsNullOrEmpty(taskType))
                    {
                        var currentChannelGroupInfo = new ChannelGroupInformation(channelGroup.Instrument.Name, channelGroup);
                        // Only the channels that belong to this context are recorded for the
                        // group.
                        foreach (var channel in channelGroup.Channels)
                        {
                            if (ChannelIsInThisContext(channel))
                            {
                                currentChannelGroupInfo.ChannelIds.Add(channel.Id);
                            }
                        }
                        AllChannelGroups.Add(currentChannelGroupInfo);
                    }
                }
            }
            // The returned sessions are in the same order as the channel groups that were kept.
            // The result is an empty array when nothing matches.
            return AllChannelGroups.Select(x => x.ChannelGroup.GetDriverSession("niDAQmx")).ToArray();
        }

        /// <summary>
        /// This is the single-task form. It throws PinMapException unless the pins resolve to
        /// exactly one niDAQmx task, and the message gives the count that was found. On success,
        /// the task and its channel list are the first entries.
        /// </summary>
        private void InternalGetTaskData(string[] pins, out object task, out string channelList)
        {
            object[] tasks;
            string[] channelLists;
            InternalGetTaskData(pins, out tasks, out channelLists);
            if (tasks.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfTasks, tasks.Length));
            }
            task = tasks[0];
            channelList = channelLists[0];
        }

        /// <summary>
        /// Resolves the pins to niDAQmx tasks and channel lists. The two arrays are index-aligned:
        /// channelLists[i] names the channels within tasks[i].
        /// </summary>
        private void InternalGetTaskData(string[] pinNames, out object[] tasks, out string[] channelLists)
        {
            DAQmxPinQueryData.Create(this, pinNames).GenerateDriverTaskData(out tasks, out channelLists);
        }

        #endregion


        // Per-session publish functions can only take pin arguments that are either 1) single pins, or 2) 'logical pins'
        // defined by a single-column array of pins, all belonging to the same pin-group. Specifically, the per-session publish
        // function cannot handle a pin argument, such as a relay pin+pin+pin connection, that is resolved to a path through
        // some hardware, because that would violate a constraint that the whole pin argument corresponds to data from a single
        // driver session. That is why the pins arg for publish functions is allowed to be multiple pins, as long as all pins are
        // on the same pin group (in addition validation checks are then performed to ensure that pin+pin connections are not present).

        #region Publish

        /// <summary>
        /// Publishes a set of measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string pin, string publishedDataId, double[] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, double[] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data passed into this function.
        /// </param>
        public void Publish(string pin, string publishedDataId, double[,] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string pin, string publishedDataId, double[][] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data passed into this function.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, double[,] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, double[][] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string pin, string publishedDataId, bool[] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, bool[] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string pin, string publishedDataId, bool[,] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string pin, string publishedDataId, bool[][] measurements)
        {
            Publish(null, pin, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, bool[,] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string[] pins, string publishedDataId, bool[][] measurements)
        {
            Publish(null, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, double[] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data passed into this function.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, double[,] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, double[][] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data passed into this function.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[,] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of double measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, double[][] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[,] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the pin. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pin">
        /// The pin to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string pin, string publishedDataId, bool[][] measurements)
        {
            var pinList = ValidateAndExpandPinNames(pin, "pin", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pinList, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[,] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to the hardware pins. This function is intended primarily for specs-driven instrument types such as TClk and MultiDevice Switch, but may also be used for other Davinci instrument types.
        /// </summary>
        /// <param name="instrumentTypeId">
        /// The instrument type of the pin in the pin list to publish. You may also use regular pin map names.
        ///        <para>
        /// Refer to <see href="glossary.html#Instrument_Type_ID">Instrument Type ID</see> for a list of valid instrument types. To use a pin with multiple instrument types, concatenate the names of the instrument types with a comma.
        /// </para>
        /// </param>
        /// <param name="pins">
        /// The hardware pins to which the measurement(s) apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// The data to publish.
        /// </param>
        public void Publish(string instrumentTypeId, string[] pins, string publishedDataId, bool[][] measurements)
        {
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            InternalPublish(instrumentTypeId, pins, publishedDataId, measurements);
        }
        #endregion

        // This method publishes the names of the pins that were queried to the results of which the history RAM/Cycle
        // information correspond.
        /// <summary>
        /// Publishes a set of pin names.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins for which the history RAM/Cycle information is being publish.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="pinNames">
        /// The names of the pins to which the history RAM/Cycle information corresponds.
        /// </param>
        public void PublishPinNamesForHistoryRamCycleInformation(string[] pins, string publishedDataId, string[] pinNames)
        {
            // The pins are only used to check their validity and to reach the digital pattern
            // query data. The names actually published are pinNames.
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            ValidateParameterIsNotNull(pinNames, "pinNames");
            var pinQueryData = NIDigitalPatternPinQueryData.Create(this, pins);

            // The number of history RAM pin names is recorded under publishedDataId before
            // anything is published. A later call with the same id replaces the earlier count.
            pinQueryData.NumberOfPinsForHistoryRamCycleInformation[publishedDataId] = pinNames.Length;

            // Perform the actual publish; and only publish data per site
            foreach (int siteNumber in SiteNumbers)
            {
                MeasurementPublisher.PublishPinNamesForHistoryRamCycleInformation(siteNumber, publishedDataId, pinNames);
            }
        }

        /// <summary>
        /// Publishes history RAM cycle information for the pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins for which the history RAM/Cycle information is being published.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="sessionIndex">
        /// The 0-based session index in the pin groups list for the given pins.
        /// </param>
        /// <param name="siteIndex">
        /// The 0-based site index for the given pins.
        /// </param>
        /// <param name="patternName">
        /// The name of the pattern that contains the failure.
        /// </param>
        /// <param name="timeSetName">
        /// The name of the time set of the vector at the time of failure.
        /// </param>
        /// <param name="vectorNumber">
        /// The number of the vector at the time of the failure.
        /// </param>
        /// <param name="cycleNumber">
        /// The number of the cycle at the time of failure.
        /// </param>
        /// <param name="expectedPinStates">
        /// The digital pin states your test program expects from the device when the failure occurred. Refer to <see href="digital/nidigital_fetch_history_ram_cycle_information_ex.html" target="_blank">NI-Digital Pattern Driver_x0020_fetch history RAM cycle information ex</see> for more information.
        /// </param>
        /// <param name="actualPinStates">
        /// The digital pin states the device generated when the failure occurred. Refer to <see href="digital/nidigital_fetch_history_ram_cycle_information_ex.html" target="_blank">NI-Digital Pattern Driver_x0020_fetch history RAM cycle information ex</see> for more information.
        /// </param>
        /// <param name="perPinPassFail">
        /// Indicates for each pin whether or not it passed the compare test at the time of test failure.
        /// </param>
        public void PublishHistoryRamCycleInformation(
            string[] pins,
            string publishedDataId,
            int sessionIndex,
            int siteIndex,
            string patternName,
            string timeSetName,
            Int64 vectorNumber,
            Int64 cycleNumber,
            NIDigitalPinState[,] expectedPinStates,
            NIDigitalPinState[,] actualPinStates,
            bool[,] perPinPassFail)
        {
            // Validation runs in order: pins first, then the id, then each array. Null checks run
            // before the arrays are wrapped, so no wrapper is ever built around a null array.
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            ValidateParameterIsNotNull(expectedPinStates, "expectedPinStates");
            ValidateParameterIsNotNull(actualPinStates, "actualPinStates");
            ValidateParameterIsNotNull(perPinPassFail, "perPinPassFail");
            // Each 2D array is wrapped in an indexed view, so the shared private overload can
            // handle 2D and jagged input alike.
            var expectedPinStateWrapper = new IndexedPinData2D<NIDigitalPinState>(expectedPinStates);
            var actualPinStateWrapper = new IndexedPinData2D<NIDigitalPinState>(actualPinStates);
            var perPinPassFailWrapper = new IndexedPinData2D<bool>(perPinPassFail);
            PublishHistoryRamCycleInformation(
                pins,
                publishedDataId,
                sessionIndex,
                siteIndex,
                patternName,
                timeSetName,
                vectorNumber,
                cycleNumber,
                expectedPinStateWrapper,
                actualPinStateWrapper,
                perPinPassFailWrapper);
        }

        /// <summary>
        /// Publishes history RAM cycle information for the pins.
        /// </summary>
        /// <param name="pins">
        /// The hardware pins for which the history RAM/Cycle information is being published.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="sessionIndex">
        /// The 0-based session index in the pin groups list for the given pins.
        /// </param>
        /// <param name="siteIndex">
        /// The 0-based site index for the given pins.
        /// </param>
        /// <param name="patternName">
        /// The name of the pattern that contains the failure.
        /// </param>
        /// <param name="timeSetName">
        /// The name of the time set of the vector at the time of failure.
        /// </param>
        /// <param name="vectorNumber">
        /// The number of the vector at the time of the failure.
        /// </param>
        /// <param name="cycleNumber">
        /// The number of the cycle at the time of failure.
        /// </param>
        /// <param name="expectedPinStates">
        /// The digital pin states your test program expects from the device when the failure occurred. Refer to <see href="digital/nidigital_fetch_history_ram_cycle_information_ex.html" target="_blank">NI-Digital Pattern Driver_x0020_fetch history RAM cycle information ex</see> for more information.
        /// </param>
        /// <param name="actualPinStates">
        /// The digital pin states the device generated when the failure occurred. Refer to <see href="digital/nidigital_fetch_history_ram_cycle_information_ex.html" target="_blank">NI-Digital Pattern Driver_x0020_fetch history RAM cycle information ex</see> for more information.
        /// </param>
        /// <param name="perPinPassFail">
        /// Indicates for each pin whether or not it passed the compare test at the time of test failure.
        /// </param>
        public void PublishHistoryRamCycleInformation(
            string[] pins,
            string publishedDataId,
            int sessionIndex,
            int siteIndex,
            string patternName,
            string timeSetName,
            Int64 vectorNumber,
            Int64 cycleNumber,
            NIDigitalPinState[][] expectedPinStates,
            NIDigitalPinState[][] actualPinStates,
            bool[][] perPinPassFail)
        {
            // This is the same sequence as the 2D overload, except that the arrays are jagged and
            // get jagged wrappers.
            pins = ValidateAndExpandPinNames(pins, "pins", ValidPinTypes.AllPins, true);
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            ValidateParameterIsNotNull(expectedPinStates, "expectedPinStates");
            ValidateParameterIsNotNull(actualPinStates, "actualPinStates");
            ValidateParameterIsNotNull(perPinPassFail, "perPinPassFail");
            var expectedPinStateData = new IndexedPinDataJagged<NIDigitalPinState>(expectedPinStates);
            var actualPinStateData = new IndexedPinDataJagged<NIDigitalPinState>(actualPinStates);
            var perPinPassFailData = new IndexedPinDataJagged<bool>(perPinPassFail);
            PublishHistoryRamCycleInformation(
                pins,
                publishedDataId,
                sessionIndex,
                siteIndex,
                patternName,
                timeSetName,
                vectorNumber,
                cycleNumber,
                expectedPinStateData,
                actualPinStateData,
                perPinPassFailData);
        }

        /// <summary>
        /// Both public history RAM overloads end here once their arrays are wrapped in
        /// IIndexedPinData.
        /// </summary>
        private void PublishHistoryRamCycleInformation(
            string[] pins,
            string publishedDataId,
            int sessionIndex,
            int siteIndex,
            string patternName,
            string timeSetName,
            Int64 vectorNumber,
            Int64 cycleNumber,
            IIndexedPinData<NIDigitalPinState> expectedPinStatesIndexedPinData,
            IIndexedPinData<NIDigitalPinState> actualPinStatesIndexedPinData,
            IIndexedPinData<bool> perPinPassFailIndexedPinData)
        {
            var data = NIDigitalPatternPinQueryData.Create(this, pins);

            // Error checking for expectedPinStates, actualPinState and perPinPassFail. All of these should
            // have the same array lengths (as all these refer to pins of the same length). However, never trust the user!
            data.ValidateHistoryRamCycleInformationArraySizes(publishedDataId, expectedPinStatesIndexedPinData, actualPinStatesIndexedPinData, perPinPassFailIndexedPinData);
            // Maps the 0-based session and site indexes to an actual site number. The record is
            // published to that one site only, not to every active site.
            int siteNumber = data.ValidateSessionIndexAndSiteIndexAndGetSiteNumberForPublishHistoryRam(sessionIndex, siteIndex);
            // The wrapped arrays are handed to the record as they are, not copied here.
            var dataToPublish = new HistoryRamCycleInformation(patternName, timeSetName, vectorNumber, cycleNumber, expectedPinStatesIndexedPinData, actualPinStatesIndexedPinData, perPinPassFailIndexedPinData);
            MeasurementPublisher.PublishHistoryRamCycleInformation(siteNumber, publishedDataId, dataToPublish);
        }

        /// <summary>
        /// Throws an exception if per-site publish arguments are invalid.
        /// </summary>
        private void ValidatePerSitePublishParameters<T>(string publishedDataId, T[] measurements)
        {
            // The per-site array form needs a non-null id and array. It also needs exactly one
            // element per active site, so element i goes to Sites[i].
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            ValidateParameterIsNotNull(measurements, "measurements");
            // For example, with active sites 0 and 3, the array must hold 2 values. A third value
            // throws PinMapArgumentException and nothing is published.
            if (measurements.Count() != Sites.Count)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.IncorrectNumberOfMeasurements, measurements.Count(), Sites.Count), "measurements");
            }
        }

        /// <summary>
        /// The single-value form is allowed only when exactly one site is active. With any other
        /// site count it throws PinMapException before publishing.
        /// </summary>
        private void ValidatePerSitePublishParameters<T>(string publishedDataId, T measurement)
        {
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            // A boxed null string fails here. Value types such as double and bool are never null,
            // so they always pass this check.
            ValidateParameterIsNotNull(measurement, "measurement");
            if (Sites.Count != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.SingleSitePublishUsedWithMultipleSitesErrorMessage, Sites.Count));
            }
        }

        /// <summary>
        /// Measurement checks run before pin checks, so a wrong count is reported ahead of an
        /// unknown pin.
        /// </summary>
        private void VerifyAndValidateBeforePublish<T>(string publishedDataId, T[] measurements, string pin)
        {
            ValidatePerSitePublishParameters(publishedDataId, measurements);
            // This pin check runs with false as its last argument, while the multi-pin Publish
            // overloads pass true.
            ValidateAndExpandPinName(pin, "pin", ValidPinTypes.AllPins, false);
            VerifyPinNameParameterIsInContext(pin, "pin", null, false);
        }

        private void VerifyAndValidateBeforePublish<T>(string publishedDataId, T measurement, string pin)
        {
            ValidatePerSitePublishParameters(publishedDataId, measurement);
            ValidateAndExpandPinName(pin, "pin", ValidPinTypes.AllPins, false);
            VerifyPinNameParameterIsInContext(pin, "pin", null, false);
        }

        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void Publish(string publishedDataId, bool[] measurements)
        {
            // The pin-less overloads publish with an empty pin name.
            PublishPerSite("", publishedDataId, measurements);
        }
        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void Publish(string publishedDataId, double[] measurements)
        {
            PublishPerSite("", publishedDataId, measurements);
        }
        /// <summary>
        /// Publishes a set of measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void Publish(string publishedDataId, string[] measurements)
        {
            PublishPerSite("", publishedDataId, measurements);
        }

        /// <summary>
        /// Publishes double measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurements apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, double[] measurements)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurements, pin);

            // Values are matched to sites by their position in Sites. The validation above has
            // already made the lengths equal.
            var index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishDouble(site.SiteNumber, pin, publishedDataId, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes Boolean measurements to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurements apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, bool[] measurements)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurements, pin);

            var index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishBool(site.SiteNumber, pin, publishedDataId, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes strings to the same pin, where different sites can use different measurements.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurements apply.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, string[] measurements)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurements, pin);

            var index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishString(site.SiteNumber, pin, publishedDataId, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes a single double measurement to the pin being used by the active site.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement applies.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, double measurement)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurement, pin);
            // The single-site check has already passed, so SiteNumbers[0] is the only active site.
            MeasurementPublisher.PublishDouble(SiteNumbers[0], pin, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a single Boolean measurement to the pin being used by the active site.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement applies.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, bool measurement)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurement, pin);
            MeasurementPublisher.PublishBool(SiteNumbers[0], pin, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a single string measurement to the pin being used by the active site.
        /// </summary>
        /// <param name="pin">
        /// The pin to which the measurement applies.
        /// </param>
        /// <param name="publishedDataId">
        /// The identifier associated with a set of measurements.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishPerSite(string pin, string publishedDataId, string measurement)
        {
            VerifyAndValidateBeforePublish(publishedDataId, measurement, pin);
            MeasurementPublisher.PublishString(SiteNumbers[0], pin, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a set of double measurements to a TestStand variable, where different sites can use
        /// different measurements.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, double[] measurements)
        {
            // The array length must equal Sites.Count, and element i goes to the i-th site in
            // Sites order.
            ValidatePerSitePublishToTestStandVariableParameters(measurements, expression);
            int index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishDoubleToTestStandVariable(site.SiteNumber, expression, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes a set of Boolean measurements to a TestStand variable, where different sites can use
        /// different measurements.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, bool[] measurements)
        {
            ValidatePerSitePublishToTestStandVariableParameters(measurements, expression);
            int index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishBoolToTestStandVariable(site.SiteNumber, expression, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes a set of string measurements to a TestStand variable, where different sites can use
        /// different measurements.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurements">
        /// An array of measurements to publish. The number of measurements must match the length of the Sites property.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, string[] measurements)
        {
            ValidatePerSitePublishToTestStandVariableParameters(measurements, expression);
            int index = 0;
            foreach (Site site in Sites)
            {
                MeasurementPublisher.PublishStringToTestStandVariable(site.SiteNumber, expression, measurements[index]);
                index++;
            }
        }

        /// <summary>
        /// Publishes a double measurement to a TestStand variable, where different sites can use
        /// different measurements. This method only works when there is one site.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, double measurement)
        {
            ValidatePerSitePublishToTestStandVariableParameters(measurement, expression);
            // The single-site check has already passed, so First() cannot throw for an empty
            // sequence.
            MeasurementPublisher.PublishDoubleToTestStandVariable(SiteNumbers.First(), expression, measurement);
        }

        /// <summary>
        /// Publishes a Boolean measurement to a TestStand variable, where different sites can use
        /// different measurements. This method only works when there is one site.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, bool measurement)
        {
            ValidatePerSitePublishToTestStandVariableParameters(measurement, expression);
            MeasurementPublisher.PublishBoolToTestStandVariable(SiteNumbers.First(), expression, measurement);
        }

        /// <summary>
        /// Publishes a string measurement to a TestStand variable, where different sites can use
        /// different measurements. This method only works when there is one site.
        /// </summary>
        /// <param name="expression">
        /// Specifies a TestStand property or variable, for example "Results.Custom Results.Current Limit". Variables that do
        /// not already exist will be automatically created. If variables already exist but have a type different from the one
        /// that NI Pin Map requires the data to have, NI Pin Map will attempt to coerce the variable to the target type;
        /// therefore publishing a string to variable of type double, for example, will not work. Publishing a double to a variable
        /// of type string will work and the double will be turned into a string.
        /// </param>
        /// <param name="measurement">
        /// A measurement to publish.
        /// </param>
        public void PublishToTestStandVariablePerSite(string expression, string measurement)
        {
            ValidatePerSitePublishToTestStandVariableParameters(measurement, expression);
            MeasurementPublisher.PublishStringToTestStandVariable(SiteNumbers.First(), expression, measurement);
        }

        /// <summary>
        /// The null check runs before the expression check, so a null array is reported even when
        /// the expression is also empty.
        /// </summary>
        private void ValidatePerSitePublishToTestStandVariableParameters<T>(T[] measurements, string expression)
        {
            ValidateParameterIsNotNull(measurements, "measurements");
            ValidateExpressionIsNotEmpty(expression);
            // For example, with 4 active sites, an array of 3 values throws. The message gives
            // both counts, 3 and 4.
            if (measurements.Count() != Sites.Count)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.IncorrectNumberOfMeasurements, measurements.Count(), Sites.Count), "measurements");
            }
        }

        /// <summary>
        /// The single-value variable form needs exactly one active site. With any other count it
        /// throws PinMapException.
        /// </summary>
        private void ValidatePerSitePublishToTestStandVariableParameters<T>(T measurement, string expression)
        {
            ValidateParameterIsNotNull(measurement, "measurement");
            ValidateExpressionIsNotEmpty(expression);
            if (Sites.Count != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.SingleSitePublishUsedWithMultipleSitesErrorMessage, Sites.Count));
            }
        }

        /// <summary>
        /// Returns a set of measurements of type double.
        /// </summary>
        /// <param name="publishedDataId">
        /// The group of measurements to use to return data.
        /// </param>
        /// <param name="pin">
        /// The pin for which the measurements are being requested.
        /// </param>
        /// <returns>
        /// An array of type double with the data.
        /// </returns>
        public double[] GetPublishedDataAsDoubles(string publishedDataId, string pin)
        {
            // Returns one value per active site, in the order of SiteNumbers. No pin or id
            // validation is done here.
            return SiteNumbers.Select(siteNumber => MeasurementPublisher.GetPublishedDataAsDouble(siteNumber, pin, publishedDataId)).ToArray();
        }

        /// <summary>
        /// Gets perpin signal data published from system, in Boolean.
        /// </summary>
        /// <param name="pin">
        /// The pin whose input data is read.
        /// </param>
        /// <param name="inputDataId">
        /// The group of measurements to use to return data.
        /// </param>
        /// <returns>
        /// Measurements.
        /// </returns>
        public bool[] GetInputDataBoolean(string pin, string inputDataId)
        {
            return GetInputData(pin, inputDataId, MeasurementPublisher.GetInputDataBoolean);
        }

        /// <summary>
        /// Gets per-pin signal data published from system, in double.
        /// </summary>
        /// <param name="pin">
        /// The pin whose input data is read.
        /// </param>
        /// <param name="inputDataId">
        /// The group of measurements to use to return data.
        /// </param>
        /// <returns>
        /// Measurements.
        /// </returns>
        public double[] GetInputDataDouble(string pin, string inputDataId)
        {
            return GetInputData(pin, inputDataId, MeasurementPublisher.GetInputDataDouble);
        }

        /// <summary>
        /// Gets per-pin signal data published from system, in string.
        /// </summary>
        /// <param name="pin">
        /// The pin whose input data is read.
        /// </param>
        /// <param name="inputDataId">
        /// The group of measurements to use to return data.
        /// </param>
        /// <returns>
        /// Measurements.
        /// </returns>
        public string[] GetInputDataString(string pin, string inputDataId)
        {
            return GetInputData(pin, inputDataId, MeasurementPublisher.GetInputDataString);
        }

        /// <summary>
        /// Reads one input value per active site, in the order of Sites, so element i belongs to
        /// Sites[i]. The result length always equals Sites.Count, and it is an empty array when
        /// there are no sites.
        /// </summary>
        private T[] GetInputData<T>(string pin, string inputDataId, Func<int, string, string, T> getDataFunction)
        {
            // An empty pin name skips the channel-map check and is passed as-is to the getter. A
            // null pin or a non-empty pin is always checked first.
            if (pin == null || pin.Length > 0)
                VerifyPinNameParameterIsInChannelMap(pin, "pin", null, true);
            // The pin check runs before the id check, so a bad pin is reported even when
            // inputDataId is also null.
            ValidateParameterIsNotNull(inputDataId, "inputDataId");
            var i = 0;
            T[] measurements = new T[Sites.Count];
            foreach (Site site in Sites)
            {
                // The getter is called as (site number, pin, inputDataId). This is the argument
                // order of the MeasurementPublisher input-data methods passed in by the public
                // wrappers.
                measurements[i] = getDataFunction(site.SiteNumber, pin, inputDataId);
                i++;
            }
            return measurements;
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, double[] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishDouble(siteNumber, pin, dataId, measurement));
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, double[,] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishDouble(siteNumber, pin, dataId, measurement));
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, double[][] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishDouble(siteNumber, pin, dataId, measurement));
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, bool[] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishBool(siteNumber, pin, dataId, measurement));
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, bool[,] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishBool(siteNumber, pin, dataId, measurement));
        }

        private void InternalPublish(string instrumentTypeId, string[] pins, string publishedDataId, bool[][] measurements)
        {
            DoPublish(instrumentTypeId, pins, publishedDataId, measurements, (siteNumber, pin, dataId, measurement) => MeasurementPublisher.PublishBool(siteNumber, pin, dataId, measurement));
        }

        /// <summary>
        /// This is shared by all DoPublish overloads. The id and measurements must be non-null
        /// before any pin query is built.
        /// </summary>
        private static void ValidatePinPublishParameters<T>(string publishedDataId, T measurements, string measurementsParameterName)
        {
            ValidateParameterIsNotNull(publishedDataId, "publishedDataId");
            ValidateParameterIsNotNull(measurements, measurementsParameterName);
        }

        /// <summary>
        /// Throws PinMapArgumentException that names the parameter. Value-type arguments are never
        /// null and always pass.
        /// </summary>
        private static void ValidateParameterIsNotNull<T>(T argumentValue, string parameterName)
        {
            if (argumentValue == null)
            {
                throw new PinMapArgumentException(ErrorMessages.NullParameterErrorMessage, parameterName);
            }
        }

        /// <summary>
        /// Rejects a null or empty TestStand expression.
        /// </summary>
        private static void ValidateExpressionIsNotEmpty(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                throw new PinMapArgumentException(ErrorMessages.EmptyExpressionErrorMessage, "expression");
            }
        }

        /// <summary>
        /// Publishes flat measurements to the pins of the query. One value is taken per distinct
        /// channel within each channel group, reading left to right across all groups in the order
        /// that GetInstrumentOrder returns. Example: group G1 has pins A and B on channel 0 and pin
        /// C on channel 1, and group G2 has pin D. Then A and B both get measurements[0], C gets
        /// measurements[1] and D gets measurements[2].
        /// </summary>
        private void DoPublish<T>(string instrumentTypeId, string[] pins, string publishedDataId, T[] measurements, Action<int, string, string, T> publishAction)
        {
            ValidatePinPublishParameters(publishedDataId, measurements, "measurements");
            // The pins are resolved only against instruments of the given type. A null
            // instrumentTypeId is passed through to the query.
            var pinData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, instrumentTypeId, pins);
            // The array shape is checked against the resolved pins before any value is read, so
            // indexing below stays in range.
            pinData.VerifyMeasurementDataDimension(measurements, false);
            Dictionary<ChannelGroup, List<Pin>> pinMap;
            // The channel groups come back in a set order, and pinMap lists the pins of each
            // group. The flat index below depends on this order, so it must match the order that
            // VerifyMeasurementDataDimension checked against.
            List<ChannelGroup> instrumentOrder = pinData.GetInstrumentOrder(out pinMap);
            var index = 0;
            foreach (ChannelGroup instrument in instrumentOrder)
            {
                // This map is cleared for each channel group. Pins that share a channel reuse a
                // value only within one group. The same channel seen again in another group takes
                // a fresh value.
                var channelToMeasurement = new Dictionary<Channel, T>();
                foreach (Pin pin in pinMap[instrument])
                {
                    // Publishing goes only to the sites that the pin belongs to and that are also
                    // active in this context. A pin with no active sites still takes its value
                    // from the array, so later indexes stay lined up.
                    var matchingSiteNumbers = pin.Sites.Select(x => x.SiteNumber).Intersect(SiteNumbers);
                    // This is the first pin seen on this channel in the group, so it takes the
                    // next value. Later pins on the same channel publish that same value and do
                    // not advance the index.
                    if (!channelToMeasurement.TryGetValue(pin.Channel, out var measurement))
                    {
                        measurement = measurements[index++];
                        channelToMeasurement[pin.Channel] = measurement;
                    }

                    // The same value is published once for each matching site, under the pin's own
                    // name and not the channel's name.
                    foreach (var siteNumber in matchingSiteNumbers)
                    {
                        publishAction(siteNumber, pin.Name, publishedDataId, measurement);
                    }
                }
            }
        }

        /// <summary>
        /// This is the 2D form. Row index1 is the channel group, in the order from
        /// GetInstrumentOrder. Column index2 counts distinct channels within that group and starts
        /// again at 0 for each group. Example: G1 has pins A and B on channel 0 and C on channel 1,
        /// and G2 has D. Then A and B get [0,0], C gets [0,1] and D gets [1,0].
        /// </summary>
        private void DoPublish<T>(string instrumentTypeId, string[] pins, string publishedDataId, T[,] measurements, Action<int, string, string, T> publishAction)
        {
            ValidatePinPublishParameters(publishedDataId, measurements, "measurements");
            var pinData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, instrumentTypeId, pins);
            pinData.VerifyMeasurementDataDimension(measurements, false);
            Dictionary<ChannelGroup, List<Pin>> pinMap;
            List<ChannelGroup> instrumentOrder = pinData.GetInstrumentOrder(out pinMap);
            var rowIndex = 0;

            foreach (ChannelGroup instrument in instrumentOrder)
            {
                var channelToMeasurement = new Dictionary<Channel, T>();
                // The column index starts at 0 for each group. Without this reset, the second
                // group would read past the width that its own channels need.
                var columnIndex = 0;

                foreach (Pin pin in pinMap[instrument])
                {
                    // Only the sites shared by the pin and this context get a publish. As in the
                    // flat form, the value is still taken even when none of them match.
                    var matchingSiteNumbers = pin.Sites.Select(x => x.SiteNumber).Intersect(Sites.Select(x => x.SiteNumber));
                    // A channel already seen in this group reuses its cell. Only a new channel
                    // moves columnIndex forward, so the columns count channels, not pins.
                    if (!channelToMeasurement.TryGetValue(pin.Channel, out var measurement))
                    {
                        measurement = measurements[rowIndex, columnIndex++];
                        channelToMeasurement[pin.Channel] = measurement;
                    }

                    foreach (var siteNumber in matchingSiteNumbers)
                    {
                        publishAction(siteNumber, pin.Name, publishedDataId, measurement);
                    }
                }
                // The row moves forward once per channel group, even when the group took no
                // values.
                rowIndex++;
            }
        }

        /// <summary>
        /// This is the jagged form. It reads measurements[group][channel] with the same indexing as
        /// the 2D form. Rows may differ in length, and each row must hold at least as many values
        /// as its group has distinct channels.
        /// </summary>
        private void DoPublish<T>(string instrumentTypeId, string[] pins, string publishedDataId, T[][] measurements, Action<int, string, string, T> publishAction)
        {
            ValidatePinPublishParameters(publishedDataId, measurements, "measurements");
            var pinData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, instrumentTypeId, pins);
            pinData.VerifyMeasurementDataDimension(measurements, false);
            Dictionary<ChannelGroup, List<Pin>> pinMap;
            List<ChannelGroup> instrumentOrder = pinData.GetInstrumentOrder(out pinMap);
            var rowIndex = 0;
            foreach (ChannelGroup instrument in instrumentOrder)
            {
                var channelToMeasurement = new Dictionary<Channel, T>();
                var columnIndex = 0;
                foreach (Pin pin in pinMap[instrument])
                {
                    var matchingSiteNumbers = pin.Sites.Select(x => x.SiteNumber).Intersect(Sites.Select(x => x.SiteNumber));
                    if (!channelToMeasurement.TryGetValue(pin.Channel, out var measurement))
                    {
                        // The row comes from the group position and the column from the count of
                        // distinct channels so far in the group.
                        measurement = measurements[rowIndex][columnIndex++];
                        channelToMeasurement[pin.Channel] = measurement;
                    }

                    foreach (var siteNumber in matchingSiteNumbers)
                    {
                        publishAction(siteNumber, pin.Name, publishedDataId, measurement);
                    }
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Represents the test program information pertaining to pins that are tested within a particular test program context.
        /// </summary>
        internal class PinMapContextState
        {
            #region Properties

            /// <summary>
            /// Gets the resulting channel map.
            /// </summary>
            internal ChannelMap ChannelMap { get; }

            /// <summary>
            /// Gets the sites for which the driver session and pin queries parameters are valid.
            /// </summary>
            internal List<Site> Sites { get; }

            /// <summary>
            /// Gets the sites for which the driver session and pin queries parameters are valid in the specified context.
            /// </summary>
            internal int[] SiteNumbers { get; }

            /// <summary>
            /// Gets the names of the pins for which the pin queries are valid.
            /// </summary>
            internal List<string> PinNames { get; }

            /// <summary>
            /// Gets the names of the relays for which the pin queries are valid.
            /// </summary>
            internal List<string> RelayNames { get; }

            /// <summary>
            /// Gets the measurement publisher.
            /// </summary>
            internal MeasurementPublisherBase MeasurementPublisher { get; }

            /// <summary>
            /// Gets the serialized specs.
            /// </summary>
            internal SpecsAccessorBase Specs { get; }

            /// <summary>
            /// Gets the digital pattern within the project.
            /// </summary>
            internal DigitalPatternProjectFilesBase DigitalPatternProjectFiles { get; }

            /// <summary>
            /// Gets value indicating whether PinMap is in offline mode.
            /// </summary>
            internal bool OfflineMode { get; }

            /// <summary>
            /// Gets value that indicates PinMap is executing a code module within LabVIEW.
            /// </summary>
            internal bool ExecutingCodeModuleInLabViewDevelopmentSystem { get; }

            /// <summary>
            /// Gets the information that describes context configuration.
            /// </summary>
            internal PinMapErrorMessageInformation ErrorMessageInformation { get; }

            #endregion

            /// <summary>
            /// Initializes a new instance of the <see cref="PinMapContextState"/> class.
            /// </summary>
            /// <param name="channelMap">
            /// The resulting channel map.
            /// </param>
            /// <param name="sites">
            /// The sites for which the driver session and pin queries parameters are valid.
            /// </param>
            /// <param name="pinNames">
            /// The names of the pins for which the pin queries are valid.
            /// </param>
            /// <param name="relayNames">
            /// The names of the relays for which the pin queries are valid.
            /// </param>
            /// <param name="measurementPublisher">
            /// The measurement publisher.
            /// </param>
            /// <param name="specs">
            /// Provides an accessor to serialized specs.
            /// </param>
            /// <param name="digitalPatternProjectFiles">
            /// Provides information about the digital pattern project files.
            /// </param>
            /// <param name="offlineMode">
            /// A Boolean value indicating if PinMap is in offline mode.
            /// </param>
            /// <param name="executingCodeModuleInLabViewDevelopmentSystem">
            /// A Boolean value indicating if PinMap is executing a code module within LabVIEW.
            /// </param>
            /// <param name="errorMessageInformation">
            /// The information that describes the context configuration.
            /// </param>
            internal PinMapContextState(ChannelMap channelMap, IEnumerable<Site> sites, IEnumerable<string> pinNames, IEnumerable<string> relayNames, MeasurementPublisherBase measurementPublisher, SpecsAccessorBase specs, DigitalPatternProjectFilesBase digitalPatternProjectFiles, bool offlineMode, bool executingCodeModuleInLabViewDevelopmentSystem, PinMapErrorMessageInformation errorMessageInformation)
            {
                // The channel map and the publisher are held by reference. The site, pin and relay
                // sequences are copied into new lists.
                ChannelMap = channelMap;

                Sites = new List<Site>(sites);
                // Site numbers are computed once, in the same order as Sites, so SiteNumbers[i] is
                // always Sites[i].SiteNumber. The per-site publish loops rely on this match.
                SiteNumbers = Sites.Select(site => site.SiteNumber).ToArray();

                // Copying into new lists means later changes to the caller's sequences do not
                // affect this state.
                PinNames = new List<string>(pinNames);
                RelayNames = new List<string>(relayNames);

                MeasurementPublisher = measurementPublisher;
                Specs = specs;
                DigitalPatternProjectFiles = digitalPatternProjectFiles;

                OfflineMode = offlineMode;
                ExecutingCodeModuleInLabViewDevelopmentSystem = executingCodeModuleInLabViewDevelopmentSystem;
                ErrorMessageInformation = errorMessageInformation;
            }
        }

        /// <summary>
        /// This class stores information used to extract the pin query data for a given pin in the context.
        /// A new instance of this class is created for each pin used in the pin query performed by a pin map API function.
        /// </summary>
        internal abstract partial class PinDataExtractor<TElementType, TArrayType>
        {
            private readonly string[] mPinsInContext;
            private readonly string mPin;
            private readonly PinMapContext mPinMapContext;

            /// <summary>
            /// Verifies the dimensions of the measurement data.
            /// </summary>
            protected abstract void VerifyMeasurementDataDimension();

            /// <summary>
            /// Gets the measurement data at the specified indexes of pin data.
            /// </summary>
            /// <param name="channelGroupIndex">
            /// The index of the channel group associated with the measurement data.
            /// </param>
            /// <param name="channelIndex">
            /// The index of the channel associated with the measurement data.
            /// </param>
            /// <returns>
            /// Returns the measurement data associated with the specified index.
            /// </returns>
            protected abstract TElementType GetMeasurementData(int channelGroupIndex, int channelIndex);

            /// <summary>
            /// Holds the caller's measurement array. Subclasses index into it through
            /// GetMeasurementData.
            /// </summary>
            protected TArrayType Data { get; }
            protected PinQueryData PinQueryData { get; }
            protected bool AllChannelGroupsHaveOnePin { get; private set; }
        }
    }
}

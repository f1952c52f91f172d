using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Groups requested pins by DAQmx task and tracks the sites each task serves.
    /// </summary>
    internal sealed class DAQmxPinQueryData : PinQueryData
    {
        private readonly Dictionary<ChannelGroup, List<Site>> mChannelGroupToSiteListMap = new Dictionary<ChannelGroup, List<Site>>();

        #region nidaqmx Specific Overrides

        /// <summary>
        /// Method for returning properly cast <see cref="PinQueryData"/>.
        /// </summary>
        /// <param name="pinMapContext"><see cref="PinMapContext"/> containing the pins getting passed from the DAQmx module.</param>
        /// <param name="pinNames">Array of pins.</param>
        /// <returns><see cref="PinQueryData"/> containing channel information.</returns>
        public static DAQmxPinQueryData Create(PinMapContext pinMapContext, IList<string> pinNames)
        {
            return (DAQmxPinQueryData)Create<DAQmxPinQueryData>(pinMapContext, "niDAQmx", pinNames);
        }

        #endregion

        #region ChannelGroup Overrides

        protected override void AddChannelGroup(ChannelGroup channelGroup)
        {
            base.AddChannelGroup(channelGroup);

            // The site list must exist before any pin is added to this group.
            mChannelGroupToSiteListMap.Add(channelGroup, new List<Site>());
        }

        protected override void AddPinToChannelGroup(ChannelGroup channelGroup, Pin pin)
        {
            base.AddPinToChannelGroup(channelGroup, pin);

            var dutPin = pin as DUTPin;
            if (dutPin != null)
            {
                AddSiteToChannelGroup(channelGroup, dutPin.Site);
            }
        }

        #endregion

        /// <summary>
        /// Generates DAQmx Task objects and channel lists.
        /// </summary>
        /// <param name="tasks">Array of pin map DAQmx Task objects.</param>
        /// <param name="channelLists">Associated DAQmx channel names for each <paramref name="tasks"/> by index. Pins not present in this <see cref="PinQueryData" />
        /// are represented in the channel list string by empty space.</param>
        public void GeneratePinMapTaskData(out NIDAQmxTask[] tasks, out string[] channelLists)
        {
            object[] taskResults;
            GenerateTaskData(out taskResults, out channelLists, true);
            tasks = taskResults.Cast<NIDAQmxTask>().ToArray();
        }

        /// <summary>
        /// Generates DAQmx driver Task objects and channel lists.
        /// </summary>
        /// <param name="tasks">Array of DAQmx Task objects.</param>
        /// <param name="channelLists">Associated DAQmx channel names for each <paramref name="tasks" /> by index. Pins not present in this <see cref="PinQueryData" />
        /// are represented in the channel list string by empty space.</param>
        public void GenerateDriverTaskData(out object[] tasks, out string[] channelLists)
        {
            GenerateTaskData(out tasks, out channelLists, false);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Subscriber was already validated in the public method.")]
        private void GenerateTaskData(out object[] tasks, out string[] channelLists, bool returnPinMapDAQmxTasks)
        {
            int numberOfChannelGroups = NumberOfChannelGroups;
            tasks = new object[numberOfChannelGroups];
            channelLists = new string[numberOfChannelGroups];
            
            string expectedTaskType = string.Empty;
            for (int i = 0; i < numberOfChannelGroups; i++)
            {
                ChannelGroup channelGroup = mChannelGroupOrder[i];
                // All tasks in one query must share the task type of the first task; a mismatch
                // throws naming both types.
                bool isFirstTask = (i == 0);

                // The instrument of every DAQmx group is cast to NIDAQmxTask; any other instrument
                // type throws.
                NIDAQmxTask pinMapTask = (NIDAQmxTask)channelGroup.Instrument;
                if (isFirstTask)
                {
                    expectedTaskType = pinMapTask.TaskType;
                }
                else if (!pinMapTask.TaskType.Equals(expectedTaskType))
                {
                    throw new PinMapException(string.Format(Properties.ErrorMessages.MultipleTaskTypesErrorMessage, 
                        pinMapTask.TaskType, expectedTaskType));
                }

                // Either the pin map task or the driver session stored under "niDAQmx", chosen by
                // the caller.
                tasks[i] = (returnPinMapDAQmxTasks) ? pinMapTask : channelGroup.GetDriverSession("niDAQmx");
                
                // Uses the base class's unique pin list for the group, so a channel shared by
                // several pins appears once.
                IEnumerable<string> pinIds = mChannelGroupToUniquePinListMap[channelGroup].Select(PinToChannelId).ToArray();
                channelLists[i] = ChannelMap.CreateChannelListString(pinIds);
            }
        }

        private void AddSiteToChannelGroup(ChannelGroup channelGroup, Site site)
        {
            IList<Site> siteList = mChannelGroupToSiteListMap[channelGroup];

            // Sites are listed once per group in the order first seen.
            if (!siteList.Contains(site))
            {
                siteList.Add(site);
            }
        }

        /// <summary>
        /// Gets site associated with a given <paramref name="channelId"/>.
        /// </summary>
        /// <param name="channelGroup">Channel group to reference.</param>
        /// <param name="channelId">Channel of site to query.</param>
        /// <returns>The site associated with the channel, or null if not found.</returns>
        public Site GetSiteOfChannelGroup(ChannelGroup channelGroup, string channelId)
        {
            // Returns the first site of the group with a DUT pin on a channel of this ID; pins
            // without a channel are skipped, and null means no match.
            return mChannelGroupToSiteListMap[channelGroup].FirstOrDefault(site =>
                site.DUTPins.Any(pin => pin.Channel != null && pin.Channel.Id.Equals(channelId)));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
  /// <summary>
  /// PinMapContext is the entry point into PinMaps. Create one with CreatePinMapContext, and get a context for fewer
  /// sites with GetPinMapContextWithSites.
  /// </summary>
  public partial class PinMapContext : IPinMapContext
  {
    /// <summary>
    /// Both indexes stay -1 unless the channel is listed among the channels connected to this
    /// query's pins. Callers treat -1 as meaning the channel gets the idle value.
    /// </summary>
    private void GetChannelIndexesWithDifferentDataForEachSite(string[] channelsConnectedToPinsInThisPinQueryContext, Channel channel, DAQmxPinQueryData pinQueryData, string[][] actualPinNames, out int siteIndex, out int pinIndex)
    {
      var hasValidPin = channelsConnectedToPinsInThisPinQueryContext.Contains(channel.Id);
      siteIndex = -1;
      pinIndex = -1;
      if (!hasValidPin) return;

      pinIndex = GetIndexOfPinConnectedToChannel(channel, actualPinNames);
      var site = pinQueryData.GetSiteOfChannelGroup(channel.ChannelGroup, channel.Id);
      // The index is the site's position in Sites, not its site number. It is -1 if the site is
      // not in this context.
      siteIndex = GetIndexOfSiteInPinQueryContext(site);
    }

    private static void ValidatePerPinDataLength(int samplesPerPinArrayLength, int numberOfPinNames, string parameterName)
    {
      if (samplesPerPinArrayLength != numberOfPinNames)
        throw new PinMapArgumentException(string.Format(ErrorMessages.IncorrectNumberOfDAQmxPerPinDataElements, samplesPerPinArrayLength, numberOfPinNames), parameterName);
    }

    private void ValidatePerSitePerPinDataLength(int samplesPerSiteArrayLength, string parameterName)
    {
      if (Sites.Count != samplesPerSiteArrayLength)
        throw new PinMapArgumentException(string.Format(ErrorMessages.IncorrectNumberOfDAQmxPerSiteDataElements, samplesPerSiteArrayLength, Sites.Count, State.ErrorMessageInformation.PinMapContextName), parameterName);
    }

    /// <summary>
    /// Fills a whole row of the 2D array. Columns beyond the end of row are filled with the padding
    /// value, and any extra elements in row are ignored.
    /// </summary>
    private static void CopyRowTo2DArray<T>(T[,] array, int rowIndex, T[] row, T valueToUseForPadding)
    {
      var rowLength = row.Length;
      for (var i = 0; i < array.GetLength(1); i++)
      {
        array[rowIndex, i] = i < rowLength ? row[i] : valueToUseForPadding;
      }
    }

    /// <summary>
    /// Copies exactly as many elements as the array has columns. A row shorter than that throws
    /// IndexOutOfRangeException, and a longer row is cut off.
    /// </summary>
    private static void CopyRowTo2DArray<T>(T[,] array, int rowIndex, T[] row)
    {
      // When row is null, this dereference throws even if the array has no columns.
      _ = row.Length;
      var columnsCount = array.GetLength(1);
      for (var i = 0; i < columnsCount; i++)
      {
        array[rowIndex, i] = row[i];
      }
    }

    /// <summary>
    /// Returns the index of the first entry of actualPinNames that contains any pin on this
    /// channel. Channel pins are tried in order, so the first channel pin that matches wins. The
    /// result is -1 if nothing matches.
    /// </summary>
    private static int GetIndexOfPinConnectedToChannel(Channel channel, string[][] actualPinNames)
    {
      if (!channel.Pins.Any())
        return -1;

      foreach (var pin in channel.Pins)
      {
        for (var pinIndex = 0; pinIndex < actualPinNames.Length; pinIndex++)
        {
          if (actualPinNames[pinIndex].Contains(pin.Name))
            return pinIndex;
        }
      }
      return -1;
    }

    /// <summary>
    /// Creates an array of attributes for a single analog output pin. For use with DAQmx single task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are multi-site safe.
    /// </summary>
    /// <param name="samples">Sample data to assign</param>
    /// <param name="pinName">Pin on which to assign the data</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx channel.</returns>
    public T[,] CreateMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[] samples, string pinName, T idleValue)
    {
      var pinNames = new[] { pinName };
      T[][] perPinData = { samples };
      return CreateMultisiteDataForDAQmxAnalogOutputSingleTask(perPinData, pinNames, idleValue);
    }

    /// <summary>
    /// Creates an array of attributes for an array of analog output pins. For use with DAQmx single task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are multi-site safe.
    /// </summary>
    /// <param name="samplesPerPin">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinNames">Pins on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx channel.</returns>
    public T[,] CreateMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][] samplesPerPin, string[] pinNames, T idleValue)
    {
      // This runs before the sample-length check, so pin and array-count errors are reported
      // before inconsistent sample lengths.
      GetDAQmxAnalogOutputDataIndexesForSingleTaskWithSameDataForAllSites(pinNames, samplesPerPin.Length, nameof(samplesPerPin), out var channelPinIndexes);

      var numberOfSamples = ValidateAndGetNumberOfSamplesForPerPinData(samplesPerPin, nameof(samplesPerPin));
      var idleValueArray = GenerateIdleValueArray(numberOfSamples, idleValue);

      var channelsInTask = channelPinIndexes.Length;

      int GetChannelPinIndex(int channelIndex) => channelPinIndexes[channelIndex];
      return CreateMultisiteDataForDAQmxAnalogOutputSingleTask(channelsInTask, numberOfSamples, idleValueArray, samplesPerPin, GetChannelPinIndex);
    }

    /// <summary>
    /// Creates an array of attributes for an analog output pin. For use with DAQmx multiple tasks.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are multi-site safe.
    /// </summary>
    /// <param name="samples">Sample data to assign</param>
    /// <param name="pinName">Pin on which to assign the data</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx task, DAQmx channel.</returns>
    public T[][,] CreateMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[] samples, string pinName, T idleValue)
    {
      var pinNames = new[] { pinName };
      T[][] perPinData = { samples };
      return CreateMultisiteDataForDAQmxAnalogOutputMultipleTask(perPinData, pinNames, idleValue);
    }

    /// <summary>
    /// Creates an array of attributes for an array of analog output pins. For use with DAQmx multiple tasks.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are multi-site safe.
    /// </summary>
    /// <param name="samplesPerPin">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinNames">Pins on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx task, DAQmx channel.</returns>
    public T[][,] CreateMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][] samplesPerPin, string[] pinNames, T idleValue)
    {
      GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithSameDataForAllSites(pinNames, samplesPerPin.Length, nameof(samplesPerPin), out var channelPinIndexes, out var channelCountPerTask);

      var numberOfSamples = ValidateAndGetNumberOfSamplesForPerPinData(samplesPerPin, nameof(samplesPerPin));
      var idleValueArray = GenerateIdleValueArray(numberOfSamples, idleValue);

      // One row of channelPinIndexes per task. channelCountPerTask gives the number of columns
      // used in each row, which can be fewer than the array width.
      var numberOfTasks = channelPinIndexes.GetLength(0);
      var attributes = new T[numberOfTasks][,];
      for (var taskIndex = 0; taskIndex < numberOfTasks; taskIndex++)
      {
        var channelsInTask = channelCountPerTask[taskIndex];
        var taskIndexForLambda = taskIndex; // Needs to be locally scoped copy, can't use taskIndex here or it applies to all tasks.
        int GetChannelPinIndex(int channelIndex) => channelPinIndexes[taskIndexForLambda, channelIndex];
        attributes[taskIndex] = CreateMultisiteDataForDAQmxAnalogOutputSingleTask(channelsInTask, numberOfSamples, idleValueArray, samplesPerPin, GetChannelPinIndex);
      }
      return attributes;
    }

    /// <summary>
    /// Creates an array of attributes for a single analog output pin. For use with DAQmx single task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are NOT multi-site safe.
    /// </summary>
    /// <param name="samplesPerSite">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinName">Pin on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx channel.</returns>
    public T[,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][] samplesPerSite, string pinName, T idleValue)
    {
      var pinNames = new[] { pinName };
      T[][][] samplesPerSitePerPin = ExpandSamplesPerSiteIntoSamplesPerSitePerPinForSinglePin(samplesPerSite);
      return CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask(samplesPerSitePerPin, pinNames, idleValue);
    }

    /// <summary>
    /// Creates an array of attributes for multiple single analog output pins. For use with DAQmx single task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are NOT multi-site safe.
    /// </summary>
    /// <param name="samplesPerSitePerPin">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinNames">Pins on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx channel.</returns>
    public T[,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask<T>(T[][][] samplesPerSitePerPin, string[] pinNames, T idleValue)
    {
      ValidateSamplesPerPinArrayLength(samplesPerSitePerPin, pinNames);
      var numberOfSamples = ValidateAndGetNumberOfSamplesForPerSitePerPinData(samplesPerSitePerPin, nameof(samplesPerSitePerPin));

      // Validation happens in this order: pin count per site, then sample lengths, then the
      // per-site index lookup that checks the site count.
      GetDAQmxAnalogOutputDataIndexesForSingleTaskWithDifferentDataForEachSite(pinNames, samplesPerSitePerPin.Length, pinNames.Length, nameof(samplesPerSitePerPin),
        out var channelSiteIndexes, out var channelPinIndexes);
      var idleValueArray = GenerateIdleValueArray(numberOfSamples, idleValue);

      return CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask(channelSiteIndexes.Length, numberOfSamples, idleValueArray, samplesPerSitePerPin,
        GetChannelPinIndexAndSiteIndex);

      void GetChannelPinIndexAndSiteIndex(int channelIndex, out int pinIndex, out int siteIndex)
      {
        pinIndex = channelPinIndexes[channelIndex];
        siteIndex = channelSiteIndexes[channelIndex];
      }
    }

    /// <summary>
    /// Creates an array of attributes for a single analog output pin. For use with DAQmx multiple task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are NOT multi-site safe.
    /// </summary>
    /// <param name="samplesPerSite">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinName">Pin on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx task, DAQmx channel.</returns>
    public T[][,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][] samplesPerSite, string pinName, T idleValue)
    {
      var pinNames = new[] { pinName };
      T[][][] samplesPerSitePerPin = ExpandSamplesPerSiteIntoSamplesPerSitePerPinForSinglePin(samplesPerSite);
      return CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask(samplesPerSitePerPin, pinNames, idleValue);
    }

    /// <summary>
    /// Creates an array of attributes multiple  analog output pins. For use with DAQmx single task.
    /// The attributes array is oriented so that each index word is a channel instead of a site.
    /// This array format exists to enable convenient programmatic DAQmx configuration.
    ///
    /// The resolution/range and voltage levels chosen are NOT multi-site safe.
    /// </summary>
    /// <param name="samplesPerSitePerPin">Sample data to assign, on a per pin basis.</param>
    /// <param name="pinNames">Pins on which to assign the data. Must appear in the same order as samples.</param>
    /// <param name="idleValue">Value to assign for DAQmx channels not physically associated with an assigned pin in this context.</param>
    /// <returns>DAQmx attributes array oriented by DAQmx task, DAQmx channel.</returns>
    public T[][,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask<T>(T[][][] samplesPerSitePerPin, string[] pinNames, T idleValue)
    {
      ValidateSamplesPerPinArrayLength(samplesPerSitePerPin, pinNames);
      var numberOfSamples = ValidateAndGetNumberOfSamplesForPerSitePerPinData(samplesPerSitePerPin, nameof(samplesPerSitePerPin));

      GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithDifferentDataForEachSite(pinNames, samplesPerSitePerPin.Length, pinNames.Length, nameof(samplesPerSitePerPin),
        out var channelSiteIndexes, out var channelPinIndexes, out var channelCountPerTask);
      var idleValueArray = GenerateIdleValueArray(numberOfSamples, idleValue);

      // Tasks can have different channel counts. Only the first channelCountPerTask[taskIndex]
      // entries of each row are read.
      var numberOfTasks = channelSiteIndexes.GetLength(0);
      var attributes = new T[numberOfTasks][,];
      for (var taskIndex = 0; taskIndex < numberOfTasks; taskIndex++)
      {
        var channelsInTask = channelCountPerTask[taskIndex];
        var taskIndexForLambda = taskIndex; // Needs to be locally scoped copy, can't use taskIndex here or it applies to all tasks.
        attributes[taskIndex] = CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask(channelsInTask, numberOfSamples, idleValueArray, samplesPerSitePerPin,
          GetChannelPinIndexAndSiteIndex);

        void GetChannelPinIndexAndSiteIndex(int channelIndex, out int pinIndex, out int siteIndex)
        {
          pinIndex = channelPinIndexes[taskIndexForLambda, channelIndex];
          siteIndex = channelSiteIndexes[taskIndexForLambda, channelIndex];
        }
      }
      return attributes;
    }

    /// <summary>
    /// Builds one row per task channel. A channel whose pin index is -1 gets the shared idle row.
    /// All rows must have numberOfSamplesPerPin elements, which the earlier sample-length check is
    /// meant to ensure.
    /// </summary>
    private static T[,] CreateMultisiteDataForDAQmxAnalogOutputSingleTask<T>(int numberOfTaskChannels, int numberOfSamplesPerPin, T[] idleValueArray, T[][] samplesPerPin, Func<int, int> getChannelPinIndex)
    {
      var taskData = new T[numberOfTaskChannels, numberOfSamplesPerPin];
      for (var channelIndex = 0; channelIndex < numberOfTaskChannels; channelIndex++)
      {
        var pinIndex = getChannelPinIndex(channelIndex);
        // The same idleValueArray instance is shared by every idle channel. This is only a source
        // array, because its values are copied into taskData.
        T[] dataRow = pinIndex == -1 ? idleValueArray : samplesPerPin[pinIndex];
        CopyRowTo2DArray(taskData, channelIndex, dataRow);
      }
      return taskData;
    }

    /// <summary>
    /// This is the per-site version of the builder above. Each channel's row is chosen by both the
    /// pin index and the site index that the delegate returns for that channel.
    /// </summary>
    private static T[,] CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask<T>(int numberOfTaskChannels, int numberOfSamplesPerPin, T[] idleValueArray, T[][][] samplesPerSitePerPin, GetChannelPinIndexAndSiteIndexDelegate getChannelPinIndexAndSiteIndex)
    {
      var taskData = new T[numberOfTaskChannels, numberOfSamplesPerPin];
      for (var channelIndex = 0; channelIndex < numberOfTaskChannels; channelIndex++)
      {
        getChannelPinIndexAndSiteIndex(channelIndex, out var pinIndex, out var siteIndex);
        T[] dataRow = pinIndex == -1 ? idleValueArray : samplesPerSitePerPin[siteIndex][pinIndex];
        CopyRowTo2DArray(taskData, channelIndex, dataRow);
      }
      return taskData;
    }

    /// <summary>
    /// Every site entry must hold exactly one row per requested pin. This check runs before the
    /// sample-count check so that a wrong pin count is reported first.
    /// </summary>
    private static void ValidateSamplesPerPinArrayLength<T>(T[][][] samplesPerSitePerPin, string[] pinNames)
    {
      var expectedLength = pinNames.Length;
      foreach (var samplesPerPin in samplesPerSitePerPin)
      {
        ValidatePerPinDataLength(samplesPerPin.Length, expectedLength, nameof(samplesPerSitePerPin));
      }
    }

    /// <summary>
    /// Wraps each site's samples as a one-pin list, turning samples[site] into samples[site][0].
    /// This lets the single-pin overloads reuse the multi-pin path.
    /// </summary>
    private static T[][][] ExpandSamplesPerSiteIntoSamplesPerSitePerPinForSinglePin<T>(T[][] samplesPerSite)
    {
      var samplesPerSitePerPin = new T[samplesPerSite.Length][][];
      for (var siteIndex = 0; siteIndex < samplesPerSite.Length; siteIndex++)
      {
        samplesPerSitePerPin[siteIndex] = new[] { samplesPerSite[siteIndex] };
      }
      return samplesPerSitePerPin;
    }

    /// <summary>
    /// All pins must have the same number of samples. With no pins the count is 0, and the returned
    /// arrays then have zero columns.
    /// </summary>
    private static int ValidateAndGetNumberOfSamplesForPerPinData<T>(T[][] samplesPerPin, string parameterName)
    {
      var distinctSamplePointLengths = samplesPerPin.Select(samples => samples.Length).Distinct().ToList();
      if (distinctSamplePointLengths.Count > 1)
        throw new PinMapArgumentException(ErrorMessages.InconsistentNumberOfSamplesErrorMessage, parameterName);

      return distinctSamplePointLengths.FirstOrDefault();
    }

    /// <summary>
    /// This is the same rule as the per-pin check, applied across every site and pin together.
    /// </summary>
    private static int ValidateAndGetNumberOfSamplesForPerSitePerPinData<T>(T[][][] samplesPerSitePerPin, string parameterName)
    {
      var distinctSamplePointLengths = samplesPerSitePerPin.SelectMany(samplesPerPin => samplesPerPin).Select(samples => samples.Length).Distinct().ToList();
      if (distinctSamplePointLengths.Count > 1)
        throw new PinMapArgumentException(ErrorMessages.InconsistentNumberOfSamplesErrorMessage, parameterName);

      return distinctSamplePointLengths.FirstOrDefault();
    }

#pragma warning disable 1591 // Don't want obsolete methods to show up in /doc output, just lack of doc comments
    /// <summary>Do not use. This method is part of the obsolete .NET API.</summary>
    [Obsolete("This method used by obsolete .NET API")]
    public T[][] CreateMultisiteDataForAnalogOutputSingleTask<T>(T[][] perPinData, string[] pins, T idleValue)
    {
      DAQmxPinQueryData.Create(this, pins).GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      // Only the first task is used. Channels that belong to any other task are not included in
      // the result.
      return ObsoleteInternalCreateMultisiteDataForAnalogOutput(perPinData, pins, channelsPerTask[0], idleValue, tasks[0]);
    }

    /// <summary>Do not use. This method is part of the obsolete .NET API.</summary>
    [Obsolete("This method used by obsolete .NET API")]
    public T[][][] CreateMultisiteDataForAnalogOutputMultipleTask<T>(T[][] perPinData, string[] pins, T idleValue)
    {
      DAQmxPinQueryData.Create(this, pins).GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      var numUniqueTasks = channelsPerTask.Length;
      var siteData = new T[numUniqueTasks][][];
      for (var taskIndex = 0; taskIndex < numUniqueTasks; taskIndex++)
      {
        siteData[taskIndex] = ObsoleteInternalCreateMultisiteDataForAnalogOutput(perPinData, pins, channelsPerTask[taskIndex], idleValue, tasks[taskIndex]);
      }

      return siteData;
    }

    /// <summary>Do not use. This method is part of the obsolete .NET API.</summary>
    [Obsolete("This method used by obsolete .NET API")]
    public T[][] CreatePerSiteMultisiteDataForAnalogOutputSingleTask<T>(T[][] sitePinData, string[] pins, T idleValue)
    {
      var queryData = DAQmxPinQueryData.Create(this, pins);
      queryData.GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      return ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(sitePinData, pins, channelsPerTask[0], idleValue, queryData, tasks[0]);
    }

    /// <summary>Do not use. This method is part of the obsolete .NET API.</summary>
    [Obsolete("This method used by obsolete .NET API")]
    public T[][][] CreatePerSiteMultisiteDataForAnalogOutputMultipleTask<T>(T[][] sitePinData, string[] pins, T idleValue)
    {
      var queryData = DAQmxPinQueryData.Create(this, pins);
      queryData.GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      var numUniqueTasks = channelsPerTask.Length;
      var siteData = new T[numUniqueTasks][][];
      for (var taskIndex = 0; taskIndex < numUniqueTasks; taskIndex++)
      {
        siteData[taskIndex] = ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(sitePinData, pins, channelsPerTask[taskIndex], idleValue, queryData, tasks[taskIndex]);
      }

      return siteData;
    }

    /// <summary>
    /// Do not use. This method is part of the obsolete LabVIEW API.
    /// </summary>
    /// <param name="perPinData"></param>
    /// <param name="pin"></param>
    /// <param name="idleValue"></param>
    /// <param name="numberOfChannelsInTask"></param>
    /// <returns></returns>
    [Obsolete(
      "This method was used by obsolete LabVIEW API. It is no longer called from LabVIEW but could potentially be called by customer-built PPL.")]
    public object[] CreateMultisiteDataForAnalogOutput(object[] perPinData, string pin, object idleValue, out int numberOfChannelsInTask)
    {
      // The channel count comes from a separate pin query on the first task. Callers use it to
      // split the flat result back into rows.
      numberOfChannelsInTask = GetNumberOfChannelsInTask(new[] { pin });
      var perPinData2D = new[] { perPinData };
      return ObsoleteInternalCreateMultisiteDataForAnalogOutput(perPinData2D, new[] { pin }, idleValue);
    }

    /// <summary>
    /// Do not use. This method is part of the obsolete LabVIEW API.
    /// </summary>
    /// <param name="perPinData"></param>
    /// <param name="pins"></param>
    /// <param name="idleValue"></param>
    /// <param name="numberOfChannelsInTask"></param>
    /// <returns></returns>
    [
      Obsolete(
        "This method was used by obsolete LabVIEW API. It is no longer called from LabVIEW but could potentially be called by customer-built PPL.")]
    public object[] CreateMultisiteDataForAnalogOutput(object[] perPinData, string[] pins, object idleValue, out int numberOfChannelsInTask)
    {
      numberOfChannelsInTask = GetNumberOfChannelsInTask(pins);
      var perPinData2D = ConvertToTwoDimensionArray(perPinData, pins.Length);
      return ObsoleteInternalCreateMultisiteDataForAnalogOutput(perPinData2D, pins, idleValue);
    }

    /// <summary>
    /// Do not use. This method is part of the obsolete LabVIEW API.
    /// </summary>
    /// <param name="sitePinData"></param>
    /// <param name="pin"></param>
    /// <param name="idleValue"></param>
    /// <param name="numberOfChannelsInTask"></param>
    /// <returns></returns>
    [
      Obsolete(
        "This method was used by obsolete LabVIEW API. It is no longer called from LabVIEW but could potentially be called by customer-built PPL.")]
    public object[] CreatePerSiteMultisiteDataForAnalogOutput(object[] sitePinData, string pin, object idleValue, out int numberOfChannelsInTask)
    {
      numberOfChannelsInTask = GetNumberOfChannelsInTask(new[] { pin });
      var numberOfSites = Sites.Count;
      var sitePinData2D = ConvertToTwoDimensionArray(sitePinData, numberOfSites);
      return ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(sitePinData2D, new[] { pin }, idleValue);
    }

    /// <summary>
    /// Do not use. This method is part of the obsolete LabVIEW API.
    /// </summary>
    /// <param name="sitePinData"></param>
    /// <param name="pins"></param>
    /// <param name="idleValue"></param>
    /// <param name="numberOfChannelsInTask"></param>
    /// <returns></returns>
    [
      Obsolete(
        "This method was used by obsolete LabVIEW API. It is no longer called from LabVIEW but could potentially be called by customer-built PPL.")]
    public object[] CreatePerSiteMultisiteDataForAnalogOutput(object[] sitePinData, string[] pins, object idleValue, out int numberOfChannelsInTask)
    {
      numberOfChannelsInTask = GetNumberOfChannelsInTask(pins);
      // Flat per-site-per-pin data holds one row per pin for each site. For example, 2 pins on 4
      // sites gives 8 rows.
      var numberOfPerPinData = pins.Length * SiteNumbers.Length;
      var sitePinData2D = ConvertToTwoDimensionArray(sitePinData, numberOfPerPinData);
      return ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(sitePinData2D, pins, idleValue);
    }

    /// <summary>
    /// Splits a flat array into numberOfRows consecutive rows of equal length, keeping the
    /// original element order. The callers pass the pin count, the site count, or pins times sites
    /// as the row count.
    /// </summary>
    static object[][] ConvertToTwoDimensionArray(object[] dataOneDim, int numberOfRows)
    {
      var data2Dim = new object[numberOfRows][];

      // expected on-entry data 1d array content:
      // [x y z|x y z|x y z] where [x[] y[] z[]] are site-specific data & x/y/z are pin data, 3 pins.eg.
      // expected output data (2dim):
      // 1st index [i] maps to data 1d [] section, 2nd index [j] maps [x y z] position in data 1d, if we reshape it back to 2dim. (data1d[][]->reshape->data2d [y x |z y | z x])
      var sitePinDataTotalLen = dataOneDim.Length;
      // Integer division: the length of each row is the total length divided by the number of
      // rows. For example, 12 elements over 4 rows gives rows of 3. Any remainder that does not
      // divide evenly is not accounted for by this sizing.
      var siteDataLen = sitePinDataTotalLen/numberOfRows;
      for (var i = 0; i < numberOfRows; i++) // size site data - no. of unique pins
        data2Dim[i] = new object[siteDataLen];
      
      var jChannel = 0;
      var jPosition = 0;
      for (var idx = 0; idx < dataOneDim.Length; idx++)
      {
        // The row changes every siteDataLen elements. With siteDataLen 3, indexes 0-2 fill row 0
        // and indexes 3-5 fill row 1, each starting again at position 0.
        if (idx > 0 && (idx % siteDataLen == 0))
        {
          jChannel++; // next site
          jPosition = 0; // restart position
        }
        data2Dim[jChannel][jPosition++] = dataOneDim[idx];
      }

      return data2Dim;
    }

    object[] ObsoleteInternalCreateMultisiteDataForAnalogOutput(object[][] perPinData, string[] pins, object idleValue)
    {
      DAQmxPinQueryData.Create(this, pins).GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      // Only 1 task for legacy method.
      return ObsoleteInternalCreateMultisiteDataForAnalogOutput(perPinData, pins, channelsPerTask[0], idleValue, tasks[0]).SelectMany(x => x).ToArray();
    }

    object[] ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(object[][] sitePinData, string[] pins, object idleValue)
    {
      var queryData = DAQmxPinQueryData.Create(this, pins);
      queryData.GeneratePinMapTaskData(out var tasks, out var channelsPerTask);
      // Only 1 task for legacy method.
      return ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput(sitePinData, pins, channelsPerTask[0], idleValue, queryData, tasks[0]).SelectMany(x => x).ToArray();
    }

    static T[][] ObsoleteInternalCreateMultisiteDataForAnalogOutput<T>(T[][] perPinData, string[] pins, string channelList, T idleValue, NIDAQmxTask task)
    {
      if(pins.Length != perPinData.Length)
        throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfPerPinDataValues, pins.Length));

      var channelsInThisTask = ParseChannelsFromChannelList(channelList);
      var siteData = new T[task.Channels.Count][];
      var numberOfChannelsProcessed = 0;
      foreach (var channel in task.Channels)
      {
        var pinIndex = ObsoleteGetIndexOfPinConnectedToChannel(channel, pins);
        var connectedToValidPin = channelsInThisTask.Contains(channel.Id);
        // The idle row length comes from perPinData[0], so this expects at least one pin and rows
        // of equal length.
        siteData[numberOfChannelsProcessed++] = connectedToValidPin && pinIndex != -1 ? perPinData[pinIndex] : GenerateIdleValueArray(perPinData[0].Length, idleValue);
      }
      return siteData;
    }

    T[][] ObsoleteInternalCreatePerSiteMultisiteDataForAnalogOutput<T>(T[][] sitePinData, string[] pins, string channelList, T idleValue, DAQmxPinQueryData pinQueryData, NIDAQmxTask task)
    {
      if (pins.Length * SiteNumbers.Length != sitePinData.Length)
        throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfPerSitePinDataValues, SiteNumbers.Length, pins.Length));

      var channelsInThisTask = ParseChannelsFromChannelList(channelList);
      var siteData = new T[task.Channels.Count][];
      var numberOfChannelsProcessed = 0;
      foreach (var channel in task.Channels)
      {
        var site = pinQueryData.GetSiteOfChannelGroup(channel.ChannelGroup, channel.Id);
        // Rows for one site are contiguous and ordered by pin. The site's first row is siteIndex *
        // pins.Length, so for 3 pins, site index 2 starts at row 6.
        var siteFirstPinDataIndex = GetIndexOfSiteInPinQueryContext(site)*pins.Length;
        var pinIndex = ObsoleteGetIndexOfPinConnectedToChannel(channel, pins);
        var connectedToValidPin = channelsInThisTask.Contains(channel.Id);
        // A channel gets data only if it appears in this task's channel list and its first pin is
        // one of the requested pins. Otherwise it gets an idle row as long as the first data row.
        siteData[numberOfChannelsProcessed++] = connectedToValidPin && pinIndex != -1 ? sitePinData[pinIndex + siteFirstPinDataIndex] : GenerateIdleValueArray(sitePinData[0].Length, idleValue);
      }
      return siteData;
    }

    /// <summary>
    /// Only the first pin on the channel is matched, and the match is an exact, case-sensitive
    /// string comparison. The result is -1 if the channel has no pins or no match.
    /// </summary>
    static int ObsoleteGetIndexOfPinConnectedToChannel(Channel channel, string[] pinNames)
    {
      if (!channel.Pins.Any())
        return -1;

      // It is an error to connect a pin of multiple channels of the same instrument in this PPL,
      // so just use the first pin to look up the index
      var pinName = channel.Pins.First().Name;
      for (var j = 0; j < pinNames.Length; j++)
      {
        if (pinName.Equals(pinNames[j]))
          return j;
      }
      return -1;
    }

    // Generates an array of length 'length', where every element is 'idleValue'
    private static T[] GenerateIdleValueArray<T>(int length, T idleValue)
    {
      var retVal = new T[length];
      for (var i = 0; i < length; i++)
        retVal[i] = idleValue;

      return retVal;
    }

    int GetIndexOfSiteInPinQueryContext(Site site)
    {
      var index = 0;
      foreach (var s in Sites)
      {
        if (s == site)
          return index;

        ++index;
      }
      return -1;
    }

    static string[] ParseChannelsFromChannelList(string channelList)
    {
      return ChannelMap.GetItemsInCommaSeparatedList(channelList).ToArray();
    }

    int GetNumberOfChannelsInTask(string[] pins)
    {
      NIDAQmxTask[] tasks;
      string[] channelsPerTask;
      DAQmxPinQueryData.Create(this, pins).GeneratePinMapTaskData(out tasks, out channelsPerTask);
      // Only the first task's channel count is returned.
      return tasks[0].Channels.Count;
    }
#pragma warning restore 1591

    /// <summary>
    /// Gets the supported alarm names.
    /// </summary>
    /// <param name="resourceString">The resource string.</param>
    public string[] GetSupportedAlarmNames(string resourceString)
    {
      // Returns the union of alarm names across all instruments named in the resource string, with
      // duplicates removed.
      return
        GetUniqueInstrumentNamesFromResourceString(resourceString).SelectMany(instrumentName => AlarmsInterface.GetSupportedAlarmNames(instrumentName))
          .Distinct()
          .ToArray();
    }

    static IEnumerable<string> GetUniqueInstrumentNamesFromResourceString(string resourceString)
    {
      // Keeps the part of each resource item before its first '/', as the instrument name, and
      // removes duplicates.
      return ChannelMap.GetItemsInCommaSeparatedList(resourceString).Select(item => item.Split('/')[0]).Distinct();
    }

    /// <summary>
    /// Gets the NI-DC Power alarm session associated with the specified NI-DC Power session.
    /// </summary>
    /// <param name="dcPowerSession"></param>
    public ulong GetNIDCPowerAlarmSession(ulong dcPowerSession)
    {
      // If there is no alarm session registered for the session, TryGetValue leaves alarmHandle at
      // its default of 0, and 0 is returned.
      State.ChannelMap.NIDCPowerAlarmSessions.TryGetValue(dcPowerSession, out var alarmHandle);
      return alarmHandle;
    }

    /// <summary>
    /// Gets the limit failed to limit range interpolated alarms for this context.
    /// You should only inoke this on the NIDCPower session that was used to generate the alarms.
    /// You can obtain this session using GetNIDCPowerSession.
    /// </summary>
    public IList<IAlarmSessionInformation> GetNIDCPowerAlarms()
    {
      return InternalGetAllRegisteredAlarms("niDCPower");
    }

    /// <summary>
    /// Gets the NI-DC Power stale alarm sessions.
    /// </summary>
    public ulong[] GetNIDCPowerStaleAlarmSessions()
    {
      return GetStaleAlarmSessions("niDCPower").ToArray();
    }

    /// <summary>
    /// Gets the alarm sessions.
    /// </summary>
    /// <param name="pins">The pins containing the alarms to get the sessions for.</param>
    /// <param name="alarmNameList">A comma-separated list of alarm names to subscribe to on the specified pins. Specify only alarm names that are supported by the instruments the specified pins belong to.</param>
    /// <param name="alarmSessions">The alarm sessions.</param>
    /// <param name="channelLists">The channel lists.</param>
    /// <param name="alarmNameLists">The alarm name lists.</param>
    public void GetAlarmSessions(string[] pins, string alarmNameList, out ulong[] alarmSessions, out string[] channelLists, out string[] alarmNameLists)
    {
      State.ChannelMap.PinAlarmDataCache.GetOrCreatePinAlarmData(this, pins, alarmNameList).GetAlarmSessions(out alarmSessions, out channelLists, out alarmNameLists);
    }

    /// <summary>
    /// Gets the name of the instrument and channel for the specified pin on the single site in this context.
    /// Throws an exception if there is not a single site in this context.
    /// </summary>
    /// <param name="pinName">The pin to get data for.</param>
    /// <param name="instrumentName">The name of the instrument associated with the specified pin.</param>
    /// <param name="channelOrPort">The name of the channel or port associated with the specified pin.
    /// For pins associated with digital instruments, this is a port name. For all others, this is a physical channel name.</param>
    public void GetInstrumentNameAndChannelForPinOnSingleSite(string pinName, out string instrumentName, out string channelOrPort)
    {
      // This requires exactly one site. Otherwise the exception message lists every site number in
      // the context.
      if (Sites.Count != 1)
      {
        var sites = ChannelMap.CombineItemsIntoCommaSeparatedList(Sites.Select(site => site.SiteNumber.ToString()));
        throw new PinMapException(string.Format(ErrorMessages.ExpectedSingleSite, State.ErrorMessageInformation.PinMapContextName, sites));
      }

      var fullyQualifiedPinName = ValidateAndExpandPinName(pinName, "pinName", ValidPinTypes.DUTPinsOnly, true);
      var pinQueryData = PinQueryData.CreateForNoSessionPinQuery(this, fullyQualifiedPinName);
      pinQueryData.GenerateInstrumentData(out var instrumentNames, out _, out var channelsOrPorts, out _);

      // Only the first result is returned. With a single site and a single pin, the query is
      // expected to produce one entry.
      instrumentName = instrumentNames[0];
      channelOrPort = channelsOrPorts[0];
    }

    /// <summary>
    /// Gets the instrument names and ChannelsOrPorts for the specified pins on all sites in this context.
    /// </summary>
    /// <param name="instrumentTypeId">Specify the instrument type Id of the instrument under test.</param>
    /// <param name="pinNames">The pins to get data for.</param>
    /// <param name="instrumentNames">The instrument names for each of the specified pins.</param>
    /// <param name="channelsOrPorts">The channels or ports that correspond to each of the specified pins. For pins associated with digital instruments, this is a port name. For all others, this is a physical channel name.</param>
    /// <param name="sitePinLists">This array is empty if there are no system pins in the pinNames parameter. If there are system pins in the pinNames parameter, this array contains a value of the format <em>&lt;site &gt;/&lt;pin&gt;</em> for each system pin, indicating the site the system pin is connected to.</param>
    public void GetInstrumentNamesAndChannelsForPins(string instrumentTypeId, string[] pinNames, out string[] instrumentNames, out string[] channelsOrPorts, out string[] sitePinLists)
    {
      var fullyQualifiedPinNames = ValidateAndExpandPinNames(pinNames, "pinNames", ValidPinTypes.AllPins, true);
      ValidateInstrumentTypeId(instrumentTypeId);

      // Digital pattern instruments use their own query type, and every other instrument type uses
      // the general one.
      var pinQueryData = instrumentTypeId == "niDigitalPattern"
        ? NIDigitalPatternPinQueryData.CreateForNoSessionNIDigitalPinQuery(this, fullyQualifiedPinNames)
        : PinQueryData.CreateForNoSessionSpecificInstrumentTypePinQuery(this, instrumentTypeId, fullyQualifiedPinNames);

      pinQueryData.GenerateInstrumentData(out instrumentNames, out _, out channelsOrPorts, out sitePinLists);
    }

    /// <summary>
    /// Gets the relay driver names and/or NI-Switch relay names for the specified relays on all sites in this context.
    /// </summary>
    /// <param name="relayNames">The relays to get data for.</param>
    /// <param name="relayDriverNames">The relay driver names for each of the specified relays.</param>
    /// <param name="niSwitchRelayNames">The NI-Switch relay names that correspond to each of the specified relays.</param>
    /// <param name="siteRelayLists">This array is empty if there are no system relays in the relayNames parameter.
    ///  If there are system relays in the relayNames parameter, this array contains a value of the format <em>&lt;site &gt;/&lt;relay&gt;</em> for each system relay, indicating the site the system relay is connected to.</param>
    public void GetRelayDriverNamesAndNISwitchRelayNamesForRelays(string[] relayNames, out string[] relayDriverNames, out string[] niSwitchRelayNames, out string[] siteRelayLists)
    {
      var fullyQualifiedRelayNames = ValidateAndExpandRelayNames(relayNames, "relayNames", ValidRelayTypes.AllRelays);
      var relayQueryData = RelayQueryData.CreateForNoSessionQuery(this, fullyQualifiedRelayNames);
      relayQueryData.GenerateRelayDriverData(out relayDriverNames, out niSwitchRelayNames, out siteRelayLists);
    }

    IList<FPGAInstrument> GetFPGAInstruments()
    {
      return TesterConfiguration.Instruments.Where(instr => instr is FPGAInstrument && InstrumentIsInThisContext(instr)).Cast<FPGAInstrument>().ToList();
    }

    internal void ClassifyPins(IEnumerable<string> pinNames, out List<string> dutPins, out List<string> systemPins)
    {
      State.ChannelMap.ClassifyPins(pinNames, out dutPins, out systemPins);
    }

    /// <summary>
    /// Each relay is checked as a site relay first. A name that is neither a site relay nor a
    /// system relay throws, so the output lists never hold unknown relays.
    /// </summary>
    internal void ClassifyRelays(IEnumerable<string> relayNames, out List<string> siteRelays, out List<string> systemRelays)
    {
      siteRelays = new List<string>();
      systemRelays = new List<string>();

      foreach (var relayName in relayNames)
      {
        if (State.ChannelMap.RelayDefinitions.ContainsSiteRelay(relayName))
        {
          siteRelays.Add(relayName);
        }
        else if (State.ChannelMap.RelayDefinitions.ContainsSystemRelay(relayName))
        {
          systemRelays.Add(relayName);
        }
        else
        {
          throw new PinMapArgumentException(string.Format(ErrorMessages.RelayDoesNotExistErrorMessage, relayName), "relayName");
        }
      }
    }

    /// <summary>
    /// A relative path is resolved against the pin map file's folder, but only when the resolved
    /// file exists. On a missing file or any exception, the original path is returned unchanged.
    /// </summary>
    internal string ResolvePathIfRelative(string path)
    {
      try
      {
        if (!string.IsNullOrEmpty(path) && !System.IO.Path.IsPathRooted(path))
        {
          var adjustedPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(State.ChannelMap.Path), path));
          if (System.IO.File.Exists(adjustedPath))
          {
            return adjustedPath;
          }
        }
      }
      catch (Exception)
      {
        //do nothing
      }
      return path;
    }

    private Dictionary<Instrument, Dictionary<int, uint>> GetHSDIOInstrumentData(IList<string> pinNames, out List<Instrument> instrumentOrder)
    {
      var pinQueryData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, "niHSDIO", pinNames);
      return pinQueryData.GetHSDIOInstrumentData(out instrumentOrder);
    }

    private bool AnyChannelPinsAreConnectedToSiteInContext(Channel channel)
    {
      // The relay predicate always returns false, so only pins decide the result here.
      return CheckIfAnyChannelPinsOrRelaysSatisfyPredicates(channel, PinIsConnectedToSiteInThisContext, r => false); //Only relays for system config instruments, and we don't want those when looking for pins with sites.
    }

    private bool ChannelIsInThisContext(Channel channel)
    {
      return CheckIfAnyChannelPinsOrRelaysSatisfyPredicates(channel, PinIsInThisContext, RelayIsInThisContext);
    }

    private static bool CheckIfAnyChannelPinsOrRelaysSatisfyPredicates(Channel channel, Func<Pin, bool> pinPredicate, Func<Relay, bool> relayPredicate)
    {
      return channel.Pins.Any(pinPredicate) || channel.Relays.Any(relayPredicate);
    }

    private bool PinIsConnectedToSiteInThisContext(Pin pin)
    {
      return pin.Sites.Intersect(Sites).Any();
    }

    private bool PinIsInThisContext(Pin pin)
    {
      // A pin must both share a site with this context and be one of this context's pins.
      return pin.Sites.Intersect(Sites).Any() && State.PinNames.Contains(pin.Name);
    }
  }
}

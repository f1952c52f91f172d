using NationalInstruments.PinMapFramework.Properties;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class BuildTests
    {
        [Fact]
        public void XmlValidationErrorMessage_NamesLineAndMessage()
        {
            string message = string.Format(ErrorMessages.XmlValidationErrorMessage, 12, "bad element");
            Assert.Contains("12", message);
            Assert.Contains("bad element", message);
        }
    }
}

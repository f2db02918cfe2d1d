/*
 * Checks that CustomParameters reads its two values either from an install context's parameters or
 * from a saved-state dictionary, and that a key the saved state lacks reads as null.
 */
using System.Collections;
using System.Configuration.Install;
using OrbitReader40.Install;
using Xunit;

namespace OrbitReader40.Install.Tests
{
    public class CustomParametersTests
    {
        [Fact]
        public void ReadsBothParametersFromTheInstallContext()
        {
            InstallContext context = new InstallContext();
            // Keys come from CustomParameters.Keys, so the test uses the same names that the class
            // reads.
            context.Parameters[CustomParameters.Keys.MyCustomParameter] = "First Value";
            context.Parameters[CustomParameters.Keys.MyOtherCustomParameter] = "Second Value";

            CustomParameters parameters = new CustomParameters(context);

            Assert.Equal("First Value", parameters.MyCustomParameter);
            Assert.Equal("Second Value", parameters.MyOtherCustomParameter);
        }

        [Fact]
        public void ReadsOnlyTheParametersThatTheSavedStateHolds()
        {
            Hashtable savedState = new Hashtable();
            savedState[CustomParameters.Keys.MyCustomParameter] = "Saved Value";

            CustomParameters parameters = new CustomParameters(savedState);

            Assert.Equal("Saved Value", parameters.MyCustomParameter);
            Assert.Null(parameters.MyOtherCustomParameter);
        }
    }
}

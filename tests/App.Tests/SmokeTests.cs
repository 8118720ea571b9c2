using Xunit;
namespace App.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Home() { Assert.Contains("app-tests", TestApp.Home); Assert.Equal(TestApp.Home, Core.Constants.RootPath); Assert.Equal("Chiudi", Core.Lang.Screens.TGeneral.Close); }
    }
}

using Xunit;

namespace WelmeTo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstStartShowsTheSignInScreen()
        {
            Assert.IsType<Pages.EnterPage>(Phone.TopPage);
            Assert.Contains("[Регистрация]", Screen);
        }
    }
}

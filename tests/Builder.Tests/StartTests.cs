/*
 * Checks the state right after start: the main window is visible and, with the last licence
 * removed from the registry by the fixture, the status asks for a licence.
 */
using System.Windows.Forms;
using Xunit;

namespace Builder.Tests
{
    [Collection(AppCollection.Name)]
    public class StartTests
    {
        readonly AppFixture m_App;

        public StartTests(AppFixture App)
        {
            m_App = App;
        }

        [Fact]
        public void MainWindowAsksForALicense()
        {
            Assert.True(m_App.OnUI(() => m_App.MainForm.Visible));
            Assert.Equal("Load a license", m_App.StatusAtStart);
        }
    }
}

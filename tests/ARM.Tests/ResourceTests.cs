using System.Reflection;
using System.Windows.Forms;
using ARM.Properties;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The workstation's windows (005) read their designer resources (icons, images, image lists)
    /// by the names ComponentResourceManager looks up, and show the localized texts.
    /// </summary>
    public class ResourceTests
    {
        [Fact]
        public void LoginAndMainWindowOpenWithTheirResources()
        {
            using (var login = new PasswF())
            {
                Assert.NotNull(login.Icon);
                Assert.Equal(CommonResource.cUserIdent, login.Text);
            }

            Form before = MainVar.mainForm;
            try
            {
                using (var main = new MainF())
                {
                    // the tree loaders find their node images by these keys
                    var imTree = (ImageList)typeof(MainF).GetField("imTree", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(main);
                    Assert.Equal(6, imTree.Images.IndexOfKey("TREND"));
                    Assert.NotNull(main.Icon);
                }
            }
            finally
            {
                MainVar.mainForm = before;
            }
        }
    }
}

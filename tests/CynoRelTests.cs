/*
 * Checks the skin-layout row type and its table model. A SkinLayout keeps its image and script
 * lists in two byte columns and rebuilds the lists from them. Bytes that hold no list of the
 * expected item type rebuild as empty lists. A SkinLayouts model saves, reloads and deletes rows
 * on a fresh SQL Server Compact database.
 */
using System.Collections.Generic;
using System.Linq;
using CynoRel;
using Xunit;

namespace Tests
{
    public class CynoRelTests
    {
        /// <summary>
        /// Builds one skin with every text field set and one item in each list, so both byte
        /// columns have content to round-trip. Each call returns a new instance.
        /// </summary>
        private static SkinLayout Skin()
        {
            return new SkinLayout
            {
                Name = "JobSheet",
                ClassName = "JobSheetModel",
                WPFScript = "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" />",
                CSharpScript = "public class JobSheetModel { }",
                ImageItems = new List<ImageItem> { new ImageItem("Logo", new byte[] { 1, 2, 3 }) },
                CScriptItems = new List<CScriptItem> { new CScriptItem("Helper", "public class Helper { }") }
            };
        }

        [Fact]
        public void ImageAndScriptCollectionsRoundTripThroughTheirByteColumns()
        {
            var skin = Skin();
            // Only the two byte columns are copied, so any list read back on the copy can only
            // have been rebuilt from those bytes.
            var copy = new SkinLayout { ImageBytes = skin.ImageBytes, CScriptBytes = skin.CScriptBytes };

            Assert.Equal("Logo", copy.ImageItems.Single().Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.ImageItems.Single().ImageBytes);
            Assert.Equal("Helper", copy.CScriptItems.Single().Name);
            Assert.Equal("public class Helper { }", copy.CScriptItems.Single().CScript);
        }

        // Empty, unreadable and other types' bytes all load as an empty list.
        [Fact]
        public void BytesOfNoOrAnotherTypeGiveEmptyCollections()
        {
            var skin = new SkinLayout
            {
                ImageBytes = new byte[0],
                CScriptBytes = new byte[] { 1, 2, 3 }
            };
            Assert.Empty(skin.ImageItems);
            Assert.Empty(skin.CScriptItems);

            // An int array serialised by the same helper is valid but of the wrong type. Feeding a
            // real skin's image bytes to the script column tests the crossed case.
            skin.ImageBytes = SkinLayout.ObjectToByteArray(new[] { 1, 2 });
            skin.CScriptBytes = Skin().ImageBytes;
            Assert.Empty(skin.ImageItems);
            Assert.Empty(skin.CScriptItems);
        }

        // The editor removes a skin by its row's ID; the other skins stay whole.
        [Fact]
        public void SkinLayoutsRowIsSavedReadBackAndRemoved()
        {
            var context = TestDatabase.NewSqlCompact();
            int id = new SkinLayouts(context).SetItem(Skin());

            var stored = new SkinLayouts(context).Data.Single();
            Assert.Equal(id, stored.ID);
            Assert.Equal(new[] { "JobSheet", "JobSheetModel", Skin().WPFScript, "public class JobSheetModel { }" },
                new[] { stored.Name, stored.ClassName, stored.WPFScript, stored.CSharpScript });
            Assert.Equal(new byte[] { 1, 2, 3 }, stored.ImageItems.Single().ImageBytes);
            Assert.Equal("Helper", stored.CScriptItems.Single().Name);

            // A new model on the same context gets a second row before the delete, so the delete
            // has to pick its row by ID. The last assert rereads the table through yet another
            // model, showing the removal reached the database and not only this model's Data.
            var skins = new SkinLayouts(context);
            skins.SetItem(new SkinLayout { Name = "InvoiceSkin" });
            skins.DeleteItem(id);
            Assert.Equal("InvoiceSkin", skins.Data.Single().Name);
            Assert.Equal("InvoiceSkin", new SkinLayouts(context).Data.Single().Name);
        }
    }
}

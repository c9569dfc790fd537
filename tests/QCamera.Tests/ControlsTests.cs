/*
 * Tests file sniffing, camera model lookup, Windows message marshalling, size fitting, model
 * trees, and resource categories with their export and import packages. The constructor rebuilds
 * Demo_Material before each test: a category tree, a system resource index with two entries, and
 * one image file. Tests that import write into that folder, so they rely on this reset and check
 * counts against the two seeded entries. Every other file goes into a new temporary directory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xunit;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;

namespace QCamera.Tests
{
    // Part 005 code that loads no WPF type: file sniffing, camera models, resource categories and
    // packages (in Demo_Material, found the way the program finds it: base directory + name; the
    // test host under Mono gives the base directory without its trailing separator).
    public class ControlsTests
    {
        static readonly string Material = AppDomain.CurrentDomain.BaseDirectory + "Demo_Material";

        public ControlsTests()
        {
            // Deleting first removes anything an earlier import left behind, such as the Weather
            // folder or a third index entry.
            if (Directory.Exists(Material)) Directory.Delete(Material, true);
            Directory.CreateDirectory(Path.Combine(Material, "Resources", "Arrow"));
            // The tree is All (0) holding Resources (2) and Lessons (3), with Arrow (21) and
            // Weather (23) under Resources; Weather has no folder until an import creates one.
            File.WriteAllText(Path.Combine(Material, "CategoryIndex.xml"),
                "<Category Id=\"0\" Name=\"All\" IsDelete=\"False\">" +
                "<Category Id=\"2\" Name=\"Resources\" IsDelete=\"False\">" +
                "<Category Id=\"21\" Name=\"Arrow\" IsDelete=\"False\" /><Category Id=\"23\" Name=\"Weather\" IsDelete=\"False\" /></Category>" +
                "<Category Id=\"3\" Name=\"Lessons\" IsDelete=\"False\" /></Category>");
            // r1 lies in Arrow (21) and r2 in Lessons (3), so the index starts with exactly two
            // resources.
            File.WriteAllText(Path.Combine(Material, "Resources", "SystemResourcesIndex.xml"),
                "<Resources><Resource Id=\"r1\" CategoryId=\"21\"><Source>Arrow\\a.png</Source><Thumbnail>Arrow\\a.png</Thumbnail></Resource>" +
                "<Resource Id=\"r2\" CategoryId=\"3\"><Source>x.png</Source><Thumbnail>x.png</Thumbnail></Resource></Resources>");
            File.WriteAllBytes(Path.Combine(Material, "Resources", "Arrow", "a.png"), Png);
        }

        /// <summary>
        /// Ten bytes used as image content throughout; named .png, they must be recognised as an
        /// image.
        /// </summary>
        static readonly byte[] Png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0 };

        /// <summary>
        /// Each call gives a fresh directory under the temp path, and the tests do not delete it.
        /// </summary>
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Write(string dir, string name, byte[] bytes)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllBytes(file, bytes);
            return file;
        }

        /// <summary>
        /// Reads the index back from disk, so the assertions see what an import actually wrote.
        /// </summary>
        static XElement SystemIndex()
        {
            return XDocument.Load(Path.Combine(Material, "Resources", "SystemResourcesIndex.xml")).Root;
        }

        [Fact]
        public void GetResourceTypeSniffsTheHeaderAndFilterFileDropsUnknowns()
        {
            string dir = NewDir();
            string png = Write(dir, "a.png", Png);
            // The MP3 sample is "ID3" padded with NULs to 16 bytes, and the AVI sample starts
            // "RIFF" and carries "AVI " at offset 8.
            string mp3 = Write(dir, "b.mp3", Encoding.ASCII.GetBytes("ID3".PadRight(16, '\0')));
            string avi = Write(dir, "c.avi", Encoding.ASCII.GetBytes("RIFF\0\0\0\0AVI LIST"));
            string txt = Write(dir, "d.txt", Encoding.ASCII.GetBytes("just some words"));

            Assert.Equal(ResourceType.Image, FileUtility.GetResourceType(png));
            Assert.Equal(ResourceType.Audio, FileUtility.GetResourceType(mp3));
            Assert.Equal(ResourceType.Video, FileUtility.GetResourceType(avi));
            // FilterFile keeps the input order and drops only the text file: (png, txt, mp3, avi)
            // gives (png, mp3, avi).
            Assert.Equal(new[] { png, mp3, avi }, FileUtility.FilterFile(new[] { png, txt, mp3, avi }));
        }

        [Fact]
        public void GetResourceTypeNeedsBothAListedExtensionAndAFullHeader()
        {
            string dir = NewDir();
            // A .png name with text content, PNG bytes under a .dat name, a two-byte .jpg and a
            // missing file all give Unknown; the missing file gives a result rather than an
            // exception.
            Assert.Equal(ResourceType.Unknown, FileUtility.GetResourceType(Write(dir, "text.png", Encoding.ASCII.GetBytes("not a picture at all"))));
            Assert.Equal(ResourceType.Unknown, FileUtility.GetResourceType(Write(dir, "png.dat", Png)));
            Assert.Equal(ResourceType.Unknown, FileUtility.GetResourceType(Write(dir, "short.jpg", new byte[] { 255, 216 })));
            Assert.Equal(ResourceType.Unknown, FileUtility.GetResourceType(Path.Combine(dir, "missing.png")));
        }

        [Fact]
        public void GetCameraTypeMatchesTheLowerCaseVidPid()
        {
            // The lower-case vid/pid pair maps to QIT25, while the same path in upper case gives
            // Other, so the match is case-sensitive; a path without any vid/pid also gives Other.
            Assert.Equal(CameraDeviceManager.CameraType.QIT25, CameraDeviceManager.GetCameraType(@"\\?\usb#vid_eb1a&pid_7595&mi_00#7&2f3a&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global"));
            Assert.Equal(CameraDeviceManager.CameraType.Other, CameraDeviceManager.GetCameraType(@"\\?\USB#VID_EB1A&PID_7595&MI_00#7&2f3a&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global"));
            Assert.Equal(CameraDeviceManager.CameraType.Other, CameraDeviceManager.GetCameraType(@"\\?\root#image#0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global"));
        }

        [Fact]
        public void The5001CameraIsTheTypeTheButtonServiceIsStartedFor()
        {
            Assert.Equal(CameraDeviceManager.CameraType.DC30, CameraDeviceManager.GetCameraType(@"\\?\usb#vid_0000&pid_5001&mi_00#7&1a2b&0&0000#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global"));
        }

        [Fact]
        public void CopyDataStructReadsTheStringOfAWindowsCopyData()
        {
            // COPYDATASTRUCT as Windows lays it out: dwData, cbData (padded to a pointer), lpData.
            IntPtr text = Marshal.StringToHGlobalAnsi("OneClick"), cds = Marshal.AllocHGlobal(3 * IntPtr.Size);
            // dwData is zero. cbData is 9: the eight characters of "OneClick" plus the terminating
            // NUL, written pointer-wide to fill the padded slot.
            Marshal.WriteIntPtr(cds, IntPtr.Zero);
            Marshal.WriteIntPtr(cds, IntPtr.Size, (IntPtr)9);
            Marshal.WriteIntPtr(cds, 2 * IntPtr.Size, text);
            // Marshalling copies lpData into a managed string, which is why the assertions still
            // pass after both blocks are freed.
            CopyDataStruct read = (CopyDataStruct)Marshal.PtrToStructure(cds, typeof(CopyDataStruct));
            Marshal.FreeHGlobal(cds);
            Marshal.FreeHGlobal(text);
            Assert.Equal("OneClick", read.lpData);
            Assert.Equal(9, read.cbData);
        }

        [Fact]
        public void SetRectFitsTheLongerSideToDefaultSize()
        {
            double w, h;
            // Only the ratio counts: 800x400 puts DefaultSize on the width and half of it on the
            // height, and 300x600 gives the mirror result.
            Common.SetRect(800, 400, out w, out h);
            Assert.Equal(new[] { JalteVioCommon.DefaultSize, JalteVioCommon.DefaultSize / 2 }, new[] { w, h });
            Common.SetRect(300, 600, out w, out h);
            Assert.Equal(new[] { JalteVioCommon.DefaultSize / 2, JalteVioCommon.DefaultSize }, new[] { w, h });
        }

        [Fact]
        public void BindModelsBuildsTheTreeOfNames()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<N Name=\"A\"><N Name=\"B\"><N Name=\"C\" /></N><N Name=\"D\" /></N>");
            var models = new ObservableCollection<Model>();
            // The root element itself becomes the one top model, with Caption taken from its Name
            // attribute and each child element added to Models in order: A holds B and D, and B
            // holds C.
            new DataModel().BindModels(doc.DocumentElement, models);
            Assert.Equal("A", models.Single().Caption);
            Assert.Equal(new[] { "B", "D" }, models[0].Models.Select(m => m.Caption));
            Assert.Equal("C", models[0].Models[0].Models.Single().Caption);
        }

        [Fact]
        public void CategoryDataGivesIndentedNamesAndFolderPaths()
        {
            var all = ResourceCategory.LoadAllCategoryData();
            // The list is flattened depth-first, with three spaces of indent per level. FolderPath
            // leaves out the root's name and adds a backslash and a name for each level below it.
            Assert.Equal(new[] { "All", "   Resources", "      Arrow", "      Weather", "   Lessons" }, all.Select(c => c.Name));
            Assert.Equal(new[] { "", @"\Resources", @"\Resources\Arrow", @"\Resources\Weather", @"\Lessons" }, all.Select(c => c.FolderPath));

            // The panel's list holds only the branch with Id 2, indented from its own level.
            var branch = ResourceCategory.LoadCategoryData();
            Assert.Equal(new[] { "2", "21", "23" }, branch.Select(c => c.ID));
            // Arrow is one level below the branch root, so it carries three spaces, not the six it
            // has in the full list.
            Assert.Equal("   Arrow", branch[1].Name);
        }

        [Fact]
        public void ExportResourcePacksTheCategoryWithPathsRelativeToIt()
        {
            var arrow = ResourceCategory.LoadCategoryData().Single(c => c.ID == "21");
            string zip = Path.Combine(NewDir(), "arrow.zip");
            // Export must report success before the package is opened.
            Assert.True(new ResourceImpAndExp(arrow, zip).ExportResource());

            string outDir = NewDir();
            ZipHelper.UnZipFile(zip, outDir, false);
            // The index is searched for recursively because the test does not fix where it sits
            // inside the package.
            string index = Directory.GetFiles(outDir, "ResourcesIndex.xml", SearchOption.AllDirectories).Single();
            XElement root = XDocument.Load(index).Root;
            Assert.Equal(@"\Resources\Arrow", root.Attribute("RelatedPath").Value);
            XElement resource = root.Elements("Resource").Single();
            // CategoryId comes out empty and Source becomes "a.png", relative to the Arrow folder
            // rather than "Arrow\a.png".
            Assert.Equal(new[] { "r1", "", "a.png" }, new[] { resource.Attribute("Id").Value, resource.Attribute("CategoryId").Value, resource.Element("Source").Value });
            Assert.Equal(Png, File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(index), "a.png")));
        }

        [Fact]
        public void ImportSysResourceCopiesFilesAndAddsOnlyNewResources()
        {
            string package = NewDir();
            Write(package, "sun.png", Png);
            // r9 is new and r1 already exists in Arrow. Both point at sun.png, and RelatedPath
            // aims the package at the Weather folder.
            XDocument xDoc = XDocument.Parse(
                "<Resources Name=\"Resources\" RelatedPath=\"\\Resources\\Weather\">" +
                "<Resource Id=\"r9\" CategoryId=\"\"><Source>sun.png</Source><Thumbnail>sun.png</Thumbnail></Resource>" +
                "<Resource Id=\"r1\" CategoryId=\"\"><Source>sun.png</Source><Thumbnail>sun.png</Thumbnail></Resource></Resources>");

            // The package name is given, but the index and files come in already unpacked, as the
            // XDocument and the directory.
            Assert.True(new ResourceImpAndExp("package.zip").ImportSysResource(xDoc, package));

            // The image is copied into a Weather folder that did not exist before the import.
            Assert.Equal(Png, File.ReadAllBytes(Path.Combine(Material, "Resources", "Weather", "sun.png")));
            var resources = SystemIndex().Elements("Resource").ToDictionary(r => r.Attribute("Id").Value, r => r.Attribute("CategoryId").Value);
            // The two seeded entries plus r9 make three; r1 is not added a second time.
            Assert.Equal(3, resources.Count);
            // The new entry takes Weather's Id 23 from RelatedPath, while r1 keeps its original
            // 21.
            Assert.Equal("23", resources["r9"]);
            Assert.Equal("21", resources["r1"]);
        }

        [Fact]
        public void ImportSysResourceRefusesAPackageAimedOutsideDemoMaterial()
        {
            string package = NewDir();
            Write(package, "evil.png", Png);
            // This RelatedPath climbs out of the resource tree with "..".
            XDocument xDoc = XDocument.Parse("<Resources Name=\"Resources\" RelatedPath=\"\\..\\Outside\">" +
                "<Resource Id=\"r9\" CategoryId=\"\"><Source>evil.png</Source><Thumbnail>evil.png</Thumbnail></Resource></Resources>");

            Assert.False(new ResourceImpAndExp("package.zip").ImportSysResource(xDoc, package));
            // The folder the package aims at must not be created.
            Assert.False(Directory.Exists(Path.GetFullPath(Material + @"\..\Outside")));
            // The index still holds only the two seeded resources.
            Assert.Equal(2, SystemIndex().Elements("Resource").Count());
        }
    }
}

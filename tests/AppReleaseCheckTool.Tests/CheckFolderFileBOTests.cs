/*
 * xUnit tests that build a small release tree in a fresh temporary directory for each test, point
 * the singleton CheckFolderFileBO at it through NewCheck, and check the scan results, the filter
 * marks, the counters, the XML layout and the exit codes of Program.Main. xUnit creates a new
 * class instance for each test and calls Dispose afterwards, so every test starts from the same
 * six files. Each test reassigns the config, because the singleton keeps the config of the
 * previous test.
 */
using AppReleaseCheckTool.BL;
using AppReleaseCheckTool.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AppReleaseCheckTool.Tests
{
    /// <summary>
    /// CheckFolderFileBO 是单例，所有测试放在一个类里依次运行
    /// </summary>
    public class CheckFolderFileBOTests : IDisposable
    {
        /// <summary>
        /// A random name per instance keeps each test's tree separate.
        /// </summary>
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _rootDir;
        private readonly string _outputDir;

        /// <summary>
        /// 在新的临时目录下建立待检查的发布目录
        /// </summary>
        public CheckFolderFileBOTests() {
            this._rootDir = Path.Combine(this._tempDir, "root");
            this._outputDir = Path.Combine(this._tempDir, "out");
            Directory.CreateDirectory(Path.Combine(this._rootDir, "bin", "sub"));
            Directory.CreateDirectory(Path.Combine(this._rootDir, "logs"));
            Directory.CreateDirectory(this._outputDir);
            // The tree has a.dll, a.pdb and app.vshost.exe at the root, plus bin/b.dll,
            // bin/sub/c.dll and logs/x.log. Each file's content is its own relative name.
            foreach (string file in new string[] { "a.dll", "a.pdb", "app.vshost.exe", "bin/b.dll", "bin/sub/c.dll", "logs/x.log" }) {
                File.WriteAllText(Path.Combine(this._rootDir, file), file);
            }
        }

        /// <summary>
        /// 删除临时目录
        /// </summary>
        public void Dispose() {
            Directory.Delete(this._tempDir, true);
        }

        private CheckFolderFileBO NewCheck(string rootDir) {
            CheckFolderFileBO checkBO = CheckFolderFileBO.Instance();
            SetCheckConfigModel config = new SetCheckConfigModel();
            config.CheckRootDir = rootDir;
            config.FilterDir = "logs;obj";
            // The empty entries from ";;" must not filter anything: the tests expect a.dll to stay
            // unmarked.
            config.FilterExt = ".pdb;;";
            // The tests expect app.vshost.exe to be filtered by this fragment of its name.
            config.FilterFile = "vshost";
            config.OutputDir = this._outputDir;
            config.OutputFile = "AutoUpgrade.xml";
            checkBO.CurrSetCheckConfigModel = config;
            return checkBO;
        }

        /// <summary>
        /// Sorts by name and marks filtered files with "*", giving for example
        /// "a.dll,a.pdb*,app.vshost.exe*".
        /// </summary>
        private static string Names(IEnumerable<FileInfoModel> files) {
            return string.Join(",", files.OrderBy(f => f.FileName).Select(f => f.FileName + (f.IsFilter ? "*" : "")));
        }

        /// <summary>
        /// 显示过滤项：过滤项保留并标记，每次查找重新统计
        /// </summary>
        [Fact]
        public void SearchFileAll_KeepsAndMarksFilteredItems_CountingAfreshEachTime() {
            // The extra "log" folder is expected to stay unfiltered, while "logs" is filtered.
            Directory.CreateDirectory(Path.Combine(this._rootDir, "log"));
            string aDll = Path.Combine(this._rootDir, "a.dll");
            // The access time is changed so the test can check that CreateTime comes from the
            // creation time and not from the access time.
            File.SetLastAccessTime(aDll, new DateTime(2001, 1, 1));
            CheckFolderFileBO checkBO = this.NewCheck(this._rootDir);
            // The search runs twice. Counts of 4 and 6 afterwards show that the counters are reset
            // on each search rather than added up.
            checkBO.SearchFileAll();
            List<FolderInfoModel> folders = checkBO.SearchFileAll();

            FolderInfoModel root = Assert.Single(folders);
            Assert.Equal("a.dll,a.pdb*,app.vshost.exe*", Names(root.FileList));
            Assert.Equal(File.GetCreationTime(aDll), root.FileList.Single(f => f.FileName == "a.dll").CreateTime);
            Assert.Equal("bin,log,logs*", string.Join(",", root.ChildFolder.OrderBy(f => f.FolderName).Select(f => f.FolderName + (f.IsFilter ? "*" : ""))));
            FolderInfoModel logs = root.ChildFolder.Single(f => f.FolderName == "logs");
            // x.log carries no mark: only the filtered folder itself is marked.
            Assert.Equal("x.log", Names(logs.FileList));
            FolderInfoModel sub = Assert.Single(root.ChildFolder.Single(f => f.FolderName == "bin").ChildFolder);
            Assert.False(sub.IsFilter);
            // Paths are relative to the root and start with a separator, for example "\bin\sub" on
            // Windows. A file's RelativePath equals its folder's path.
            string subPath = Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "sub";
            Assert.Equal(subPath, sub.FolderPath);
            Assert.Equal(subPath, Assert.Single(sub.FileList).RelativePath);
            // There are four folders (bin, sub, log, logs), so the root is not counted. There are
            // six files, so filtered items are counted when they are shown.
            Assert.Equal(4, checkBO.GetFolderFileMessage.DirCount);
            Assert.Equal(6, checkBO.GetFolderFileMessage.FileCount);
        }

        /// <summary>
        /// 不显示过滤项：过滤目录（含其下内容）和过滤文件不返回也不统计
        /// </summary>
        [Fact]
        public void SearchFileAllFalse_LeavesOutFilteredFoldersAndFiles() {
            CheckFolderFileBO checkBO = this.NewCheck(this._rootDir);
            FolderInfoModel root = Assert.Single(checkBO.SearchFileAll(false));

            Assert.Equal("a.dll", Names(root.FileList));
            FolderInfoModel bin = Assert.Single(root.ChildFolder);
            Assert.Equal("b.dll", Names(bin.FileList));
            Assert.Equal("c.dll", Names(Assert.Single(bin.ChildFolder).FileList));
            // Here only bin and sub (2) and a.dll, b.dll and c.dll (3) are counted, because hidden
            // items are left out.
            Assert.Equal("共检测出符合条件的目录：2 个 ;文件：3 个", checkBO.GetFolderFileMessage.ToString());
        }

        /// <summary>
        /// 生成 XML：文件节点在子目录节点之前，按目录树嵌套
        /// </summary>
        [Fact]
        public void SaveXml_WritesTreeWithFilesBeforeFolders() {
            CheckFolderFileBO checkBO = this.NewCheck(this._rootDir);
            checkBO.SaveXml(checkBO.SearchFileAll());

            XElement autoUpgrade = XDocument.Load(Path.Combine(this._outputDir, "AutoUpgrade.xml")).Root;
            Assert.Equal("AutoUpgrade", autoUpgrade.Name.LocalName);
            Assert.Equal("4.0", (string)autoUpgrade.Attribute("Version"));
            XElement root = Assert.Single(autoUpgrade.Elements());
            Assert.Equal("root", (string)root.Attribute("FolderName"));
            // Three File nodes come before the Folder nodes for bin and logs. This test does not
            // create "log", so there are only two folders.
            Assert.Equal(new string[] { "File", "File", "File", "Folder", "Folder" }, root.Elements().Select(e => e.Name.LocalName));
            // XAttribute writes the bool as lowercase "true".
            Assert.Equal("true", (string)root.Elements("File").Single(e => (string)e.Attribute("FileName") == "a.pdb").Attribute("IsFilter"));
            XElement bin = root.Elements("Folder").Single(e => (string)e.Attribute("FolderName") == "bin");
            Assert.Equal(new string[] { "File", "Folder" }, bin.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("c.dll", (string)bin.Element("Folder").Element("File").Attribute("FileName"));
        }

        /// <summary>
        /// 检查目录不存在：返回空列表，不生成 XML
        /// </summary>
        [Fact]
        public void MissingRoot_GivesEmptyListAndSaveXmlWritesNothing() {
            CheckFolderFileBO checkBO = this.NewCheck(Path.Combine(this._tempDir, "missing"));
            List<FolderInfoModel> folders = checkBO.SearchFileAll();

            Assert.Empty(folders);
            checkBO.SaveXml(folders);
            // An empty folder list produces no output file.
            Assert.False(File.Exists(Path.Combine(this._outputDir, "AutoUpgrade.xml")));
        }

        /// <summary>
        /// 命令行启动：按参数生成 XML；目录不存在或参数不足时返回 1
        /// </summary>
        [Fact]
        public void ProgramMain_WritesXmlOrReturnsOne() {
            // The root has a trailing separator, and the flag sits between the filters. After the
            // flag is removed, the filters line up as "logs;obj", ".pdb;;" and "vshost".
            int result = Program.Main(new string[] { this._rootDir + Path.DirectorySeparatorChar, this._outputDir, "list.xml", "logs;obj", "--hide-filtered", ".pdb;;", "vshost" });

            Assert.Equal(0, result);
            XDocument doc = XDocument.Load(Path.Combine(this._outputDir, "list.xml"));
            Assert.Equal(new string[] { "a.dll", "b.dll", "c.dll" }, doc.Descendants("File").Select(e => (string)e.Attribute("FileName")).OrderBy(n => n));
            Assert.Equal(Path.DirectorySeparatorChar + "bin", (string)doc.Descendants("Folder").Single(e => (string)e.Attribute("FolderName") == "bin").Attribute("FolderPath"));
            // A missing check directory returns 1 and writes no XML.
            Assert.Equal(1, Program.Main(new string[] { Path.Combine(this._tempDir, "missing"), this._outputDir, "missing.xml" }));
            Assert.False(File.Exists(Path.Combine(this._outputDir, "missing.xml")));
            // Two arguments are too few, so the usage line is printed and 1 is returned.
            Assert.Equal(1, Program.Main(new string[] { this._rootDir, this._outputDir }));
        }
    }
}

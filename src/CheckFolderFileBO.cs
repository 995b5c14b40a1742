/*
 * Walks a configured root directory into a tree of folder and file models, marking entries whose
 * names match the filter settings, and counts what it keeps. It can then write that tree as nested
 * XML to an output file. All state lives on one shared instance: the check configuration, the
 * DisplayFilter flag and the FolderFileMessage counters. CurrSetCheckConfigModel must be set
 * before searching or saving. SearchFileAll resets the counters and builds the root.
 * GetFilterDirectoryInfo then recurses, calling GetFilterFileInfo for each folder it keeps, and
 * SaveXml serialises the result through GetFileXml and GetFolderXml.
 */
using AppReleaseCheckTool.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace AppReleaseCheckTool.BL
{
    public class CheckFolderFileBO
    {
        /// <summary>
        /// Created lazily on the first Instance call. Every caller afterwards shares the same
        /// configuration, filter flag and counters, so a new search replaces the statistics of the
        /// previous one.
        /// </summary>
        private static CheckFolderFileBO _instance = null;
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static CheckFolderFileBO Instance() {
            if (_instance == null) {
                _instance = new CheckFolderFileBO();
            }
            return _instance;
        }
        private FolderFileMessage _folderFileMessage;
        /// <summary>
        /// 统计信息
        /// </summary>
        public FolderFileMessage GetFolderFileMessage {
            get {
                return this._folderFileMessage;

            }
            set {
                this._folderFileMessage = value;
            }
        }
        private SetCheckConfigModel _currSetCheckConfigModel;
        /// <summary>
        /// XML 信息
        /// </summary>
        public SetCheckConfigModel CurrSetCheckConfigModel {
            get {
                return this._currSetCheckConfigModel;
            }
            set {
                this._currSetCheckConfigModel = value;
            }
        }

        private bool _displayFilter;
        /// <summary>
        /// 默认显示过滤目录
        /// </summary>
        public bool DisplayFilter {
            get {
                return this._displayFilter;
            }
            set {
                this._displayFilter = value;
            }
        }
        /// <summary>
        /// 查找所有文件信息
        /// </summary>
        public List<FolderInfoModel> SearchFileAll() {
            // The parameterless overload always sets DisplayFilter to true, so entries that match
            // a filter are kept in the tree and only flagged through IsFilter.
            this.DisplayFilter = true;
            return this.SearchFileAll(this.DisplayFilter);

        }
        /// <summary>
        /// 查询文件所有信息
        /// </summary>
        /// <param name="displayFilter">是否返回全部的目录信息（即包含过滤目录或过滤目录下内容）</param>
        public List<FolderInfoModel> SearchFileAll(bool displayFilter) {
            // Stored in a property rather than passed down, because the recursive helpers read
            // DisplayFilter directly.
            this.DisplayFilter = displayFilter;
            List<FolderInfoModel> info = new List<FolderInfoModel>();
            FolderInfoModel rootFolder = null;
            // CheckRootDir must already be set. Each search starts its statistics afresh, and the
            // child walks increment its counters.
            this.GetFolderFileMessage = new FolderFileMessage();
            DirectoryInfo rootInfo = new DirectoryInfo(this.CurrSetCheckConfigModel.CheckRootDir);
            if (rootInfo.Exists) {
                rootFolder = new FolderInfoModel();
                rootFolder.FolderName = rootInfo.Name;
                // The root is given "\\", while child folders get their full path with
                // CheckRootDir removed. For example, root C:\rel with child C:\rel\bin gives
                // "\bin".
                rootFolder.FolderPath = "\\";
                rootFolder.ParentFolder = null;
                rootFolder.FileList = this.GetFilterFileInfo(rootInfo, rootFolder);
                rootFolder.ChildFolder = this.GetFilterDirectoryInfo(rootInfo, rootFolder);
                rootFolder.CreateTime = rootInfo.CreationTime;
                rootFolder.IsFilter = false;
                info.Add(rootFolder);
            }
            // If the root directory does not exist, the list stays empty. The root itself is never
            // counted in DirCount.
            return info;
        }
        /// <summary>
        /// 获取过滤后的子目录信息 ，并自动生成父目录 FolderFileMessage统计信息。
        /// </summary>
        /// <param name="currDir"></param>
        /// <returns></returns>
        public List<FolderInfoModel> GetFilterDirectoryInfo(DirectoryInfo currDir, FolderInfoModel parentFolder) {
            FolderInfoModel subFolder = null;
            List<FolderInfoModel> subFolders = new List<FolderInfoModel>();
            if (currDir.Exists) {
                IEnumerable<DirectoryInfo> subDirs = currDir.GetDirectories();
                foreach (DirectoryInfo dirsIn in subDirs) {
                    subFolder = new FolderInfoModel();
                    subFolder.FolderName = dirsIn.Name;
                    subFolder.ParentFolder = parentFolder;
                    // Replace removes every occurrence of CheckRootDir in the full path, matching
                    // case exactly, so the relative form depends on CheckRootDir being spelled as
                    // the file system reports it.
                    subFolder.FolderPath = dirsIn.FullName.Replace(this.CurrSetCheckConfigModel.CheckRootDir, "");
                    subFolder.CreateTime = dirsIn.CreationTime;
                    subFolder.IsFilter = false;
                    if (!string.IsNullOrEmpty(this.CurrSetCheckConfigModel.FilterDir)) {
                        // The folder is marked when its name equals a listed entry, ignoring case.
                        // For example, with FilterDir "logs;bin", a folder named "log" is not marked.
                        if (Array.IndexOf(this.CurrSetCheckConfigModel.FilterDir.ToLower().Split(';'), dirsIn.Name.ToLower()) >= 0) {
                            subFolder.IsFilter = true;
                        }
                    }
                    // With DisplayFilter true, every folder is walked, kept and counted. With it
                    // false, a marked folder is dropped together with its whole subtree, which is
                    // never read and never counted in DirCount or FileCount.
                    if (DisplayFilter) {
                        subFolder.FileList = this.GetFilterFileInfo(dirsIn, subFolder);
                        subFolder.ChildFolder = this.GetFilterDirectoryInfo(dirsIn, subFolder);
                        subFolders.Add(subFolder);
                        this.GetFolderFileMessage.DirCount++;
                    }
                    else {
                        if (!subFolder.IsFilter) {
                            subFolder.FileList = this.GetFilterFileInfo(dirsIn, subFolder);
                            subFolder.ChildFolder = this.GetFilterDirectoryInfo(dirsIn, subFolder);
                            subFolders.Add(subFolder);
                            this.GetFolderFileMessage.DirCount++;
                        }
                    }
                }
            }
            return subFolders;
        }
        /// <summary>
        /// 获取过滤后文件配置信息
        /// </summary>
        /// <param name="currDir"></param>
        /// <returns></returns>
        public List<FileInfoModel> GetFilterFileInfo(DirectoryInfo currDir, FolderInfoModel parentFolder) {
            List<FileInfoModel> sameDirFiles = new List<FileInfoModel>();
            // GetFiles lists only this directory's direct files; deeper files come from the
            // recursion in GetFilterDirectoryInfo.
            IEnumerable<FileInfo> subFiles = currDir.GetFiles();
            FileInfoModel fileInfo = null;
            foreach (FileInfo fileInTmp in subFiles) {
                fileInfo = new FileInfoModel();
                // FilePath holds the containing directory, not the file's own path. For example,
                // C:\rel\bin\a.dll under root C:\rel gives FilePath C:\rel\bin and RelativePath
                // \bin.
                fileInfo.FilePath = fileInTmp.DirectoryName;
                fileInfo.RelativePath = fileInfo.FilePath.Replace(this.CurrSetCheckConfigModel.CheckRootDir, "");
                fileInfo.FileExt = fileInTmp.Extension;
                fileInfo.FileName = fileInTmp.Name;
                fileInfo.CreateTime = fileInTmp.CreationTime;
                fileInfo.IsFilter = false;
                fileInfo.ParentFolder = parentFolder;
                fileInfo.ModifyTime = fileInTmp.LastWriteTime;
                fileInfo.FileSize = fileInTmp.Length;
                //优先匹配过滤后缀
                if (!string.IsNullOrEmpty(this.CurrSetCheckConfigModel.FilterExt)) {
                    fileInfo.IsFilter = this.IsMatchString(this.CurrSetCheckConfigModel.FilterExt, fileInTmp.Name);
                }
                //其次匹配过滤名称
                if (!string.IsNullOrEmpty(this.CurrSetCheckConfigModel.FilterFile)) {
                    // The name check runs only when the extension check did not already mark the
                    // file, so a true result is never overwritten.
                    if (!fileInfo.IsFilter) {
                        fileInfo.IsFilter = this.IsMatchString(this.CurrSetCheckConfigModel.FilterFile, fileInTmp.Name);
                    }
                }
                if (this.DisplayFilter) {
                    sameDirFiles.Add(fileInfo);
                    this.GetFolderFileMessage.FileCount++;
                }
                else {
                    if (!fileInfo.IsFilter) {
                        sameDirFiles.Add(fileInfo);
                        this.GetFolderFileMessage.FileCount++;
                    }
                }
            }
            return sameDirFiles;
        }
        /// <summary>
        /// 判断字符串是否匹配 过滤字符（主要用于匹配后缀名）
        /// </summary>
        /// <param name="filterStr">过滤字符串（以分号分隔）</param>
        /// <param name="str">当前字符串</param>
        /// <returns></returns>
        private bool IsMatchString(string filterStr, string str) {
            // RemoveEmptyEntries keeps "dll;;pdb" or a trailing ';' from producing an empty item;
            // IndexOf with an empty string returns 0 and would mark every name. For example,
            // filter ".pdb;log" with name "App.PDB" matches ignoring case and returns true.
            string[] filterItems = filterStr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in filterItems) {
                if (str.IndexOf(s, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 生成文件相应的XML 节点
        /// </summary>
        /// <param name="folderElement"></param>
        /// <param name="folder"></param>
        public void GetFileXml(XElement folderElement, FolderInfoModel folder) {
            // A null or empty FileList adds nothing to the element.
            if (folder.FileList != null && folder.FileList.Count > 0) {
                foreach (FileInfoModel file in folder.FileList)
                {
                    folderElement.Add(file.GetModelXml());
                }
            }
        }
        /// <summary>
        /// 生成文件夹相应的XML 节点
        /// </summary>
        /// <param name="folderElement"></param>
        /// <param name="folder"></param>
        public void GetFolderXml(XElement folderElement, FolderInfoModel folder) {
            XElement tmpFolder = null;
            if (folder.ChildFolder != null && folder.ChildFolder.Count > 0) {
                foreach (FolderInfoModel childFolder in folder.ChildFolder)
                {
                    // Each child element gets its files first and then its subfolders, added
                    // recursively, so the XML nesting mirrors the folder tree.
                    tmpFolder = childFolder.GetModelXml();

                    this.GetFileXml(tmpFolder, childFolder);
                    this.GetFolderXml(tmpFolder, childFolder);
                    folderElement.Add(tmpFolder);
                }
            }

        }
        /// <summary>
        /// 生成完整的XML 文件
        /// </summary>
        /// <param name="model">配置文件树</param>
        public void SaveXml(List<Models.FolderInfoModel> model) {
            // Only model[0] is written, which is the single root SearchFileAll can return. A null
            // or empty list writes no file at all.
            if (model != null && model.Count > 0) {
                // ReleaseTime uses DateTime.Now.ToString(), so its format follows the current
                // culture; Version is always "4.0".
                XElement autoUpElement = new XElement("AutoUpgrade", new XAttribute("ReleaseTime", System.DateTime.Now.ToString()), new XAttribute("Version", "4.0"));
                XElement dirElement = model[0].GetModelXml();
                this.GetFileXml(dirElement, model[0]);
                this.GetFolderXml(dirElement, model[0]);
                autoUpElement.Add(dirElement);
                // The path is OutputDir and OutputFile joined by Path.Combine. An existing file
                // at that path is replaced.
                autoUpElement.Save(Path.Combine(this.CurrSetCheckConfigModel.OutputDir, this.CurrSetCheckConfigModel.OutputFile));
            }

        }
    }
    /// <summary>
    /// 统计信息
    /// </summary>
    public class FolderFileMessage
    {
        /// <summary>
        /// Backing field for FileCount, while DirCount is an auto-property. Both start at 0 on each
        /// new instance and are only incremented by the search helpers.
        /// </summary>
        private decimal _fileCount;
        /// <summary>
        /// 共发布出符合条件的目录数
        /// </summary>
        public decimal DirCount { get; set; }
        /// <summary>
        /// 共发布出符合条件的文件数
        /// </summary>
        public decimal FileCount {
            get {
                return this._fileCount;
            }
            set {
                this._fileCount = value;
            }
        }
        /// <summary>
        /// 输出统计信息
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // For example, DirCount 3 and FileCount 12 produce "共检测出符合条件的目录：3 个 ;文件：12 个". The
            // root folder is never included in the directory figure.
            return "共检测出符合条件的目录：" + this.DirCount + " 个 ;" + "文件：" + this.FileCount + " 个";
        }
    }
}

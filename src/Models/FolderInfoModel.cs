using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AppReleaseCheckTool.Models
{
    /// <summary>
    /// 目录信息
    /// </summary>
    public class FolderInfoModel
    {
        /// <summary>
        /// 目录名称
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// 相对于检查根目录的路径
        /// </summary>
        public string FolderPath { get; set; }
        /// <summary>
        /// 父目录
        /// </summary>
        public FolderInfoModel ParentFolder { get; set; }
        /// <summary>
        /// 目录下的文件
        /// </summary>
        public List<FileInfoModel> FileList { get; set; }
        /// <summary>
        /// 子目录
        /// </summary>
        public List<FolderInfoModel> ChildFolder { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 是否为过滤目录
        /// </summary>
        public bool IsFilter { get; set; }
        /// <summary>
        /// 生成本目录的 XML 节点（不含文件和子目录）
        /// </summary>
        /// <returns></returns>
        public XElement GetModelXml() {
            return new XElement("Folder",
                new XAttribute("FolderName", this.FolderName),
                new XAttribute("FolderPath", this.FolderPath),
                new XAttribute("CreateTime", this.CreateTime),
                new XAttribute("IsFilter", this.IsFilter));
        }
    }
}

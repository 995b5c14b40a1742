using System;
using System.Xml.Linq;

namespace AppReleaseCheckTool.Models
{
    /// <summary>
    /// 文件信息
    /// </summary>
    public class FileInfoModel
    {
        /// <summary>
        /// 文件所在目录的完整路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 文件所在目录相对于检查根目录的路径
        /// </summary>
        public string RelativePath { get; set; }
        /// <summary>
        /// 文件后缀
        /// </summary>
        public string FileExt { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 是否为过滤文件
        /// </summary>
        public bool IsFilter { get; set; }
        /// <summary>
        /// 所在目录
        /// </summary>
        public FolderInfoModel ParentFolder { get; set; }
        /// <summary>
        /// 生成本文件的 XML 节点
        /// </summary>
        /// <returns></returns>
        public XElement GetModelXml() {
            return new XElement("File",
                new XAttribute("FileName", this.FileName),
                new XAttribute("RelativePath", this.RelativePath),
                new XAttribute("FileExt", this.FileExt),
                new XAttribute("FileSize", this.FileSize),
                new XAttribute("CreateTime", this.CreateTime),
                new XAttribute("ModifyTime", this.ModifyTime),
                new XAttribute("IsFilter", this.IsFilter));
        }
    }
}

namespace AppReleaseCheckTool.Models
{
    /// <summary>
    /// 检查配置信息
    /// </summary>
    public class SetCheckConfigModel
    {
        /// <summary>
        /// 检查的根目录
        /// </summary>
        public string CheckRootDir { get; set; }
        /// <summary>
        /// 过滤目录（以分号分隔）
        /// </summary>
        public string FilterDir { get; set; }
        /// <summary>
        /// 过滤后缀（以分号分隔）
        /// </summary>
        public string FilterExt { get; set; }
        /// <summary>
        /// 过滤文件名称（以分号分隔）
        /// </summary>
        public string FilterFile { get; set; }
        /// <summary>
        /// XML 输出目录
        /// </summary>
        public string OutputDir { get; set; }
        /// <summary>
        /// XML 输出文件名
        /// </summary>
        public string OutputFile { get; set; }
    }
}

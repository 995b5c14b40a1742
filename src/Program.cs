/*
 * Reads command-line arguments into a SetCheckConfigModel, scans the check directory through the
 * shared CheckFolderFileBO instance, writes the XML list and prints the summary message. The
 * "--hide-filtered" flag is pulled out first, so it may appear anywhere among the other arguments.
 * The config has to be assigned to the instance before SearchFileAll runs. An empty folder list is
 * treated as a missing check directory, and nothing is saved in that case.
 */
using AppReleaseCheckTool.BL;
using AppReleaseCheckTool.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace AppReleaseCheckTool
{
    /// <summary>
    /// 命令行启动程序
    /// </summary>
    public class Program
    {
        /// <summary>
        /// 按参数检查发布目录，生成 XML 发布清单并输出统计信息
        /// </summary>
        /// <param name="args">检查目录 输出目录 输出文件 [过滤目录] [过滤后缀] [过滤文件] [--hide-filtered]</param>
        /// <returns>0：成功；1：参数不足或检查目录不存在</returns>
        public static int Main(string[] args) {
            List<string> argList = new List<string>(args);
            // RemoveAll returns how many entries it removed, so filtered items are shown only when
            // the flag is absent. Removing the flag before indexing keeps the positional arguments
            // in order, even when the flag sits between the filters.
            bool displayFilter = argList.RemoveAll(a => a == "--hide-filtered") == 0;
            if (argList.Count < 3) {
                Console.WriteLine("用法：AppReleaseCheckTool <检查目录> <输出目录> <输出文件> [过滤目录] [过滤后缀] [过滤文件] [--hide-filtered]");
                return 1;
            }
            SetCheckConfigModel config = new SetCheckConfigModel();
            // A trailing separator is dropped, so "root\" and "root" give the same root. The tests
            // expect the relative FolderPath of bin to be "\bin" even when they pass a trailing
            // separator.
            config.CheckRootDir = Path.TrimEndingDirectorySeparator(Path.GetFullPath(argList[0]));
            config.OutputDir = argList[1];
            config.OutputFile = argList[2];
            // Filters that are not given become empty strings rather than null.
            config.FilterDir = argList.Count > 3 ? argList[3] : "";
            config.FilterExt = argList.Count > 4 ? argList[4] : "";
            config.FilterFile = argList.Count > 5 ? argList[5] : "";
            CheckFolderFileBO checkBO = CheckFolderFileBO.Instance();
            checkBO.CurrSetCheckConfigModel = config;
            List<FolderInfoModel> folders = displayFilter ? checkBO.SearchFileAll() : checkBO.SearchFileAll(false);
            if (folders.Count == 0) {
                Console.WriteLine("检查目录不存在：" + config.CheckRootDir);
                return 1;
            }
            checkBO.SaveXml(folders);
            Console.WriteLine(checkBO.GetFolderFileMessage.ToString());
            return 0;
        }
    }
}

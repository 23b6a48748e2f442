using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace OverrideUpdate
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("处理升级程序更新...");
            try {
                Process[] localByName = Process.GetProcessesByName("belremex");
                foreach (Process p in localByName)
                {
                    if (p.ProcessName.Equals("belremex"))
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                }

                String path = Assembly.GetExecutingAssembly().Location;
            
                string u_directory = Path.GetDirectoryName(path);
                if (!u_directory.EndsWith("\\")) {
                    u_directory += @"\";
                }
                string updates_dir = u_directory + "updates";
                Console.WriteLine(updates_dir);

                if (GetDirectoryLength(updates_dir) > 0)
                {
                    //updates移动到app下替换掉
                    bool b = CopyFilesToNew(updates_dir, u_directory.TrimEnd("\\".ToCharArray()));
                    if (b)
                    {
                        try
                        {
                            Directory.Delete(updates_dir, true);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("[内核主程序]删除updates异常:" + ex.Message.ToString(), "OverrideUpdate.Main", ex);
                        }
                    }
                }

                //升级打印扩展服务  BarCode
                string printExt = u_directory + "printExt";
                string barCode = u_directory + "BarCode";
                if (Directory.Exists(printExt) && !File.Exists(printExt + "\\log4net.dll") || !Directory.Exists(printExt + "\\Config"))
                {
                    if (Directory.Exists(barCode))
                    {
                        try
                        {
                            Console.WriteLine(barCode + "\\log4net.dll");
                            if (!Directory.Exists(printExt + "\\Config"))
                            {
                                Directory.CreateDirectory(printExt + "\\Config");
                                File.Copy(barCode + "\\Config\\log4net.config", printExt + "\\Config\\log4net.config", true);
                            }
                            File.Copy(barCode + "\\log4net.dll", printExt + "\\log4net.dll", true);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }
            catch(Exception ex){
                Console.WriteLine(ex.Message);
            }
        }



        /// <summary>
        /// 获取目录(含子目录)中所有文件的总大小,目录不存在时返回0
        /// </summary>
        /// <param name="dirPath">需要统计的目录</param>
        public static long GetDirectoryLength(string dirPath)
        {
            //判断给定的路径是否存在,如果不存在则退出
            if (!Directory.Exists(dirPath))
                return 0;
            long len = 0;

            //定义一个DirectoryInfo对象
            DirectoryInfo di = new DirectoryInfo(dirPath);

            //通过GetFiles方法,获取di目录中的所有文件的大小
            foreach (FileInfo fi in di.GetFiles())
            {
                len += fi.Length;
            }

            //获取di中所有的文件夹,并存到一个新的对象数组中,以进行递归
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                    len += GetDirectoryLength(dis[i].FullName);
                }
            }
            return len;
        }

        /// <summary>
        /// 覆盖移动文件夹
        /// </summary>
        public static bool CopyFilesToNew(string sourcePath, string savePath)
        {
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            try
            {
                string[] sourcePathArr = Directory.GetDirectories(sourcePath);//string数组存所有源文件夹路径      
                string[] files = Directory.GetFiles(sourcePath);
                if (files.Length > 0)
                {
                    for (int j = 0; j < files.Length; j++)
                    {
                        File.Copy(sourcePath + @"\" + Path.GetFileName(files[j]), savePath + @"\" + Path.GetFileName(files[j]), true);

                    }
                }
                if (sourcePathArr.Length > 0)
                {
                    for (int i = 0; i < sourcePathArr.Length; i++)
                    {
                        Directory.GetDirectories(sourcePath + @"\" + Path.GetFileName(sourcePathArr[i]));//对每个源文件夹进行递归           

                        CopyFilesToNew(sourcePath + @"\" + Path.GetFileName(sourcePathArr[i]), savePath + @"\" + Path.GetFileName(sourcePathArr[i]));
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

    }
}

/*
 * Command-line entry point that runs one IIS, database or encryption operation and writes its text
 * result to results.ini beside the executable. The single argument is a command code followed by
 * '&'-separated fields. For most codes the field count is checked before an operation object is
 * built. Some branches replace an empty result with a fixed failure message, and a wrong field
 * count yields a parameter-error message instead of any call.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Security.Policy;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System.Data.SqlClient;

namespace IIS_DB
{
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument the program returns before reaching the file write, so no result is
            // written for that run.
            if (args.Length <= 0)
            {
                return;
            }

            string iParam = args[0];
            // '@' stands in for a space, letting values with spaces travel inside one argument.
            // For example, "4&my@site" becomes the fields "4" and "my site".
            iParam = iParam.Replace("@", " ");
            string[] arry = iParam.Split('&');

            // The first field is the command code; an empty or unknown code falls to default.
            string strVal = "0";
            if (arry.Length > 0)
            {
                strVal = arry[0].ToString();
            }

            string strResult = "";
            switch (strVal)
            {
                case "1":

                    IIS_Operation iisObj = new IIS_Operation();
                    strResult = iisObj.OBROVIK_GetPoolInfo();
                    // An empty result is turned into a failure message. Codes 2, 5, 6, 7, 8, 9 and
                    // 11 follow the same pattern.
                    if (strResult.Length == 0)
                    {
                        strResult = "获取程序池信息失败";
                    }

                    break;
                case "2":
                    iisObj = new IIS_Operation();
                    strResult = iisObj.OBROVIK_GetSiteInfo();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取启动站点信息失败";
                    }
                    break;
                case "3":
                    // The length check counts the code itself, so 13 fields means the code plus
                    // the twelve values passed on in order.
                    if (arry.Length != 13)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }


                    iisObj = new IIS_Operation();
                    strResult = iisObj.OBROVIK_CreateSite(arry[1], arry[2], arry[3], arry[4], arry[5], arry[6],
                        arry[7], arry[8], arry[9], arry[10], arry[11], arry[12]);

                    // Only a result starting with "ok:" is replaced by the success message;
                    // anything else is written as returned.
                    if (strResult.IndexOf("ok:") == 0)
                    {
                        strResult = "创建站点成功";
                    }
                    break;
                case "4"://4&siteName
                    // Code 4 and the other single-value commands require exactly two fields, so
                    // "4" alone or "4&a&b" gives the parameter error.
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    iisObj = new IIS_Operation();
                    strResult = iisObj.OBROVIK_IsSite(arry[1]);
                    break;
                case "5":////5&sLoginName
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    // DBOperation is built from the second field. Codes 5 to 8, 14 to 16 and 20 to
                    // 22 all do this before calling their method.
                    DBOperation iisObj5 = new DBOperation(arry[1]);
                    strResult = iisObj5.GetPHPVer();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取主机大师PHP版本号失败";
                    }

                    break;
                case "6"://6&sLoginName&strDBItem
                    if (arry.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    string strDBItem = arry[2];
                    strDBItem = strDBItem.Replace("@", " ");

                    DBOperation iisObj6 = new DBOperation(arry[1]);
                    strResult = iisObj6.OptDBItem(strDBItem);
                    if (strResult.Length == 0)
                    {
                        strResult = "添加数据表项失败";
                    }
                    break;
                case "7":////7&sLoginName
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj7 = new DBOperation(arry[1]);
                    strResult = iisObj7.GetSystemRootPath();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取Root路径失败";
                    }
                    break;
                case "8"://8&sLoginName
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj8 = new DBOperation(arry[1]);
                    strResult = iisObj8.GetSystemDefaultDoc();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取默认文档失败";
                    }
                    break;
                case "9"://9
                    // Code 9 takes no fields, and its field count is not checked, like codes 1, 2
                    // and 11.
                    IIS_Operation iisObj9 = new IIS_Operation();
                    strResult = iisObj9.OBROVIK_GetMasterHostPath();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取启动站点信息失败";
                    }
                    break;

                case "10":////10&strSite
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_Operation iisObj10 = new IIS_Operation();
                    strResult = iisObj10.OBROVIK_GetSiteState(arry[1]);
                    break;
                case "11":
                    IIS_Operation iisObj11 = new IIS_Operation();
                    strResult = iisObj11.OBROVIK_GetISAPI_CGI();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取ISAPI_CGI信息失败";
                    }
                    break;
                case "12":
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_Operation iisObj12 = new IIS_Operation();
                    strResult = iisObj12.OBROVIK_ISPool(arry[1]);
                    break;
                case "13":
                    // Codes 13 and 18 each take four values after the code and pass them on as raw
                    // strings.
                    if (arry.Length != 5)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_Operation iisObj13 = new IIS_Operation();
                    strResult = iisObj13.OBROVIK_CreatePool(arry[1], arry[2], arry[3], arry[4]);
                    break;
                case "14":
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj14 = new DBOperation(arry[1]);
                    strResult = iisObj14.GetMySQLPass();
                    break;
                case "15":////15&sUser&strPoolName
                    if (arry.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj15 = new DBOperation(arry[1]);
                    strResult = iisObj15.IsPool(arry[2]);
                    break;
                case "16":////16&sUser&sSite
                    if (arry.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj16 = new DBOperation(arry[1]);
                    strResult = iisObj16.IsSite(arry[2]);
                    break;
                case "17":////17&siteName
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_Operation iisObj17 = new IIS_Operation();
                    // Code 17 reuses the site-state setter with the fixed action "Start", so it
                    // can only start a site.
                    strResult = iisObj17.OBROVIK_SetSiteState(arry[1], "Start");
                    break;
                case "18"://18&sPoolName&strAspxVer&strClassMode&strSet32Bit
                    if (arry.Length != 5)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_Operation iisObj18 = new IIS_Operation();
                    strResult = iisObj18.OBROVIK_SetPoolPar(arry[1], arry[2], arry[3], arry[4]);
                    break;
                case "19"://19&sPass
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    EncryptCore Encrypt19 = new EncryptCore();
                    // Code 19 writes the AesEncrypt output for the second field as its result.
                    strResult = Encrypt19.AesEncrypt(arry[1], "");
                    break;
                case "20":
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj20 = new DBOperation(arry[1]);
                    strResult = iisObj20.GetSqlServerInstance();
                    break;
                case "21":
                    if (arry.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    DBOperation iisObj21 = new DBOperation(arry[1]);
                    strResult = iisObj21.GetSqlServerDirPath();
                    break;
                case "22":////22&sLogin&strDBItem
                    if (arry.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                     DBOperation iisObj22 = new DBOperation(arry[1]);
                    strResult = iisObj22.SetDBItem(arry[2]);
                    break;

                // Unknown codes still reach the file write, which then holds a parameter-error
                // message.
                default:
                    strResult = "参数错误";
                    break;
            }


            // The file path is built from the executable's directory, not the current working
            // directory.
            string strFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "results.ini");
            // Branches without a fallback message, such as 4, 10 and 12, write whatever their call
            // returned, empty included.
            ObrovikFile.SetFileData(strFilePath, strResult, false);
        }
    }
}

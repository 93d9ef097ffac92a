/*
 * Command-line entry point. It decodes one argument into a function ID and parameters, runs a
 * single IIS_Operation or DBOperation call, and writes the resulting text to results.ini next to
 * the executable. The argument is a '&'-separated list: the first element picks the case, and the
 * rest are passed on by position. Each case checks the exact element count before creating its
 * operation object, and many cases turn an empty or "ok:"-prefixed result into a readable message.
 * Main returns nothing, so callers learn the outcome only by reading the file.
 */
using System;

namespace IIS_DB
{
    class Program
    {
        static void Main(string[] args)
        {

            // With no argument, Main returns before writing, so results.ini from an earlier run is
            // left in place.
            if (args.Length <= 0)
            {
                return;
            }
            string strPara = args[0];
            // '@' becomes a space before splitting, so values can contain spaces. For example,
            // "3&My@Site&start" becomes "3&My Site&start" and splits into ["3", "My Site",
            // "start"]. A '&' inside a value cannot be written, and any extra one changes the
            // element count and fails the length checks below.
            strPara = strPara.Replace("@", " ");
            string[] sArray = strPara.Split(new Char[] { '&' });
            string strFunID = "0";
            // Split always returns at least one element, so strFunID always comes from sArray[0].
            // An empty argument gives "", which falls to default.
            if(sArray.Length>0)
            {
                strFunID = sArray[0];
            }

            string strResult = "";
            // The cases follow different result conventions. Read cases treat empty as failure,
            // change cases treat empty as success, the create cases look for an "ok:" prefix, and
            // the remaining cases pass the text through unchanged.
            switch (strFunID)
            {
                //OBROVIK_GetPoolInfo
                case "1":
                    IIS_DB.IIS_Operation dbIISop1 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop1.OBROVIK_GetPoolInfo();
                    // For the read cases 1, 2 and 8, an empty result is the only thing replaced,
                    // with a failure message. Any other text is written as returned.
                    if (strResult.Length == 0)
                    {
                        strResult = "获取程序池信息失败";
                    }
                    break;
                //IIS_GetAllRunSite
                case "2":
                    IIS_DB.IIS_Operation dbIISop2 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop2.OBROVIK_GetSiteInfo(true);
                    if (strResult.Length == 0)
                    {
                        strResult = "获取启动站点信息失败";
                    }
                    break;
                // 修改站点状态
                case "3":
                    // The count includes the ID, so 3 means the ID plus two values.
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop3 = new IIS_DB.IIS_Operation();
                    // Here an empty result means success and is replaced with a success message.
                    // Any text the call returns is written unchanged.
                    strResult = dbIISop3.OBROVIK_SetSiteState(sArray[1], sArray[2]);
                    if (strResult.Length == 0)
                    {
                        strResult = "修站点状态成功";
                    }
                    break;
                //修改站点名称
                case "4":
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop4 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop4.OBROVIK_SiteChangeName(sArray[1], sArray[2]);
                    if (strResult.Length == 0)
                    {
                        strResult = "修站点名称成功";
                    }
                    break;
                //创建站点
                case "5":
                    // 22 is the ID plus 21 positional values for the site being created.
                    if (sArray.Length != 22)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop5 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop5.OBROVIK_SiteCreate(sArray[1], sArray[2], sArray[3], sArray[4], sArray[5], sArray[6], sArray[7], sArray[8], sArray[9], sArray[10], sArray[11], sArray[12], sArray[13], sArray[14], sArray[15], sArray[16], sArray[17], "", sArray[19], sArray[20], sArray[21]);
                    // Success requires the result to begin with "ok:" (IndexOf returns 0). Any
                    // other text, including "", is written exactly as returned.
                    if (strResult.IndexOf("ok:") == 0)
                    {
                        strResult = "创建站点成功";
                    }
                    break;
                //添加SSL证书
                case "6":
                    if (sArray.Length != 4)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop6 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop6.OBROVIK_SiteAddSSL(sArray[1], sArray[2], sArray[3]);
                    if (strResult.Length == 0)
                    {
                        strResult = "添加SSL证书成功";
                    }
                    break;
                //OBROVIK_SiteDelete
                case "7":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop7 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop7.OBROVIK_SiteDelete(sArray[1]);
                    if (strResult.Length == 0)
                    {
                        strResult = "删除站点成功";
                    }
                    break;
                //OBROVIK_GetSiteInfo
                case "8":
                    IIS_DB.IIS_Operation dbIISop8 = new IIS_DB.IIS_Operation();
                    strResult = dbIISop8.OBROVIK_GetSiteInfo(false);
                    if (strResult.Length == 0)
                    {
                        strResult = "获取已停止站点信息失败";
                    }
                    break;
                //DB_GetAllSiteName
                case "9":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    // Every database case passes its first value, sArray[1], to the DBOperation
                    // constructor, and any further values go to the method call.
                    IIS_DB.DBOperation dbOpt9 = new DBOperation(sArray[1]);
                    strResult = dbOpt9.GetAllSiteName();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取主机大师下所有子站点失败";
                    }
                    break;
                //DB_GetPHPVer
                case "10":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt10 = new IIS_DB.DBOperation(sArray[1]);
                    strResult = dbOpt10.GetPHPVer();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取主机大师PHP版本号失败";
                    }
                    break;
                //DB_OptDBItem
                case "11":
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    string strTemp11 = sArray[2];
                    strTemp11 = strTemp11.Replace("@", " ");
                    IIS_DB.DBOperation dbOpt11 = new DBOperation(sArray[1]);
                    strResult = dbOpt11.OptDBItem(strTemp11);
                    // An empty result is treated as failure here, the opposite of the IIS change
                    // cases.
                    if (strResult.Length == 0)
                    {
                        strResult = "添加数据表项失败";
                    }
                    break;
                //DB_DeleteSql
                case "12":
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt12 = new DBOperation(sArray[1]);
                    string strTemp12 = sArray[2];
                    strTemp12 = strTemp12.Replace("@", " ");
                    strResult = dbOpt12.DeleteSql(strTemp12);
                    if (strResult.Length == 0)
                    {
                        strResult = "删除数据表项失败";
                    }
                    break;
                //DB_GetSystemRootPath
                case "13":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt13 = new DBOperation(sArray[1]);
                    strResult = dbOpt13.GetSystemRootPath();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取Root路径失败";
                    }
                    break;
                //DB_GetObrovikPoolInfo
                case "14":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt14 = new DBOperation(sArray[1]);
                    strResult = dbOpt14.GetObrovikPoolInfo();
                    if (strResult.Length == 0)
                    {
                        strResult = "获取主机大师程序池信息为NULL";
                    }
                    break;
                //OBROVIK_GetSiteIDByName
                case "15":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbOpt15 = new IIS_DB.IIS_Operation();
                    strResult = dbOpt15.OBROVIK_GetSiteIDByName(sArray[1]);
                    // Cases 15 and 17 to 23 write whatever the call returns without translating
                    // it, so an empty result produces an empty results.ini.
                    break;
                //OBROVIK_ChildSiteCreate
                case "16":
                    if (sArray.Length != 22)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbIISop16 = new IIS_DB.IIS_Operation();
                    // Takes the same 21 values as case 5 and uses the same "ok:" success test.
                    strResult = dbIISop16.OBROVIK_ChildSiteCreate(sArray[1], sArray[2], sArray[3], sArray[4], sArray[5], sArray[6], sArray[7], sArray[8], sArray[9], sArray[10], sArray[11], sArray[12], sArray[13], sArray[14], sArray[15], sArray[16], sArray[17], "", sArray[19], sArray[20], sArray[21]);
                    if (strResult.IndexOf("ok:") == 0)
                    {
                        strResult = "创建子站成功";
                    }
                    break;
                //DB_GetMainID
                case "17":
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt17 = new DBOperation(sArray[1]);
                    // The second value goes to GetMainID, while the first builds the DBOperation.
                    strResult = dbOpt17.GetMainID(sArray[2]);
                    break;
                //OBROVIK_GetSiteState
                case "18":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbOpt18 = new IIS_DB.IIS_Operation();
                    strResult = dbOpt18.OBROVIK_GetSiteState(sArray[1]);
                    break;
                //DB_GetMySQL
                case "19":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt19 = new DBOperation(sArray[1]);
                    strResult = dbOpt19.GetMySQL();
                    break;
                //DB_GetSQLServer
                case "20":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt20 = new DBOperation(sArray[1]);
                    strResult = dbOpt20.GetSQLServer();
                    break;
                //DB_GetMySQLPass
                case "21":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt21 = new DBOperation(sArray[1]);
                    strResult = dbOpt21.GetMySQLPass();
                    break;
                //DB_SetMySQLPass
                case "22":
                    if (sArray.Length != 3)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.DBOperation dbOpt22 = new DBOperation(sArray[1]);
                    // The second value is the argument to SetMySQLPass; its result is written
                    // unchanged.
                    strResult = dbOpt22.SetMySQLPass(sArray[2]);
                    break;
                //OBROVIK_IsSite
                case "23":
                    if (sArray.Length != 2)
                    {
                        strResult = "传参不正确_失败";
                        break;
                    }
                    IIS_DB.IIS_Operation dbOpt23 = new IIS_DB.IIS_Operation();
                    strResult = dbOpt23.OBROVIK_IsSite(sArray[1]);
                    break;
                // Reached by any unknown ID, including "" from an empty argument, "0" and numbers
                // above 23.
                default:
                    strResult = "参数错误";
                    break;
            };



            // The path is built from the application base directory, so it does not depend on the
            // current working directory.
            string strResultFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "results.ini");
            // bAppend false overwrites the file on every run, and it also bypasses SetFileData's
            // empty-data shortcut. An empty strResult therefore truncates results.ini instead of
            // leaving the previous content. Any write error is returned and ignored, so nothing
            // reports a failed write.
            IIS_DB.ObrovikFile.SetFileData(strResultFile, strResult,false);
        }
    }
}

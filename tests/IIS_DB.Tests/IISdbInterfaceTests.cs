/*
 * Runs the IISdbInterface program's Main through PanelTest in the same way, checking numbered
 * commands for creating, deleting, stopping, renaming and listing sites, binding certificates, and
 * reading or writing a panel database. Answers are status texts, JSON listings or '|'-joined
 * values. Most tests create a site with CreateSite and then confirm the change through another
 * command or by reading the config copy.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IIS_DB.Tests
{
    public class IISdbInterfaceTests : PanelTest
    {
        [Fact]
        public void AnswersUnknownCommandsAndWrongFieldCounts()
        {
            Assert.Equal("参数错误", IISdb("99"));
            // Command 23 needs a site name, so with none it gets the wrong-count answer.
            Assert.Equal("传参不正确_失败", IISdb("23"));
        }

        [Fact]
        public void CreatesSiteInFull()
        {
            // An empty file is made at this path, and the path comes back unchanged in the
            // listing's php field.
            string strPhp = Path.Combine(strWork, "php-cgi.exe");
            File.WriteAllText(strPhp, "");

            // Field order as the listing below reads it: name, ftp user, password, folder, an
            // empty field, scripts, php path, version field, pool, two flags, bindings, document,
            // 301 target, 404 page, max connections, bandwidth, an empty field, IP rules and two
            // more fields.
            Assert.Equal("创建站点成功", IISdb("5&site1&ftpu1&pw1&D:\\web\\site1&&php,aspx&" + strPhp + "&4&pool1&1&1&a.com,b.com:81&index.php"
                + "&http://x.com&err.html&100&2000&&1.2.3.4:255.255.255.0|5.6.7.8&0&false"));

            Assert.Equal("pool1", (string)Site("site1").Element("application").Attribute("applicationPool"));
            // The ftp user's virtual directory points at the site folder, since the ftp folder
            // field is empty.
            Assert.Equal("D:\\web\\site1", (string)Site("FTP_OBROVIK").Descendants("virtualDirectory").Last().Attribute("physicalPath"));
            string strSites = IISdb("2");
            // In listing 2 backslashes become '//' and the folder gains a trailing '//'. Only php
            // shows under script, as php,FastCGI|. An IP rule with no mask gains a trailing ':',
            // and connectionTimeout reads 00:02:00 although no field set it.
            Assert.Contains("{\"name\":\"site1\",\"id\":\"6000\",\"serverautostart\":\"True\",\"ftpuser\":\"ftpu1\",\"maxBandwidth\":\"2000\","
                + "\"maxConnections\":\"100\",\"connectionTimeout\":\"00:02:00\",\"301\":\"http://x.com\",\"404\":\"D://web//site1//err.html\","
                + "\"doc\":\"index.php\",\"ipsec\":\"1.2.3.4:255.255.255.0|5.6.7.8:\",\"ipbool\":\"true\",\"script\":\"php,FastCGI|\","
                + "\"php\":\"" + strPhp + "\",\"ssl\":\"\",\"ssldom\":\"\",\"applicationPool\":\"pool1\",\"physicalPath\":\"D://web//site1//\","
                + "\"bind\":[{\"ip\":\"*\",\"port\":\"80\",\"dom\":\"a.com\"},{\"ip\":\"*\",\"port\":\"81\",\"dom\":\"b.com\"}]}", strSites);
            // The FTP site itself is left out of listing 2.
            Assert.DoesNotContain("FTP_OBROVIK", strSites);
        }

        [Fact]
        public void CreateSiteAnswersErrors()
        {
            // Empty binding fields give the parameter error.
            Assert.Equal("参数错误", IISdb("5&site1&ftpu1&pw1&D:\\web\\site1&&&&&&&&&&&&&&&&&"));
            // A folder under C:\Users is refused as well, also with repeated backslashes.
            Assert.Equal("不安全的路径", IISdb("5&site1&ftpu1&pw1&C:\\Users\\web&&&&&&&&a.com&&&&&&&&&"));
            Assert.Equal("不安全的路径", IISdb("5&site1&ftpu1&pw1&C:\\\\\\Users\\web&&&&&&&&a.com&&&&&&&&&"));
            // Errors raised while writing the config start with err:<info>.
            Assert.StartsWith("err:<info>", IISdb("5&FTP_OBROVIK&ftpu1&pw1&D:\\web\\site1&&&&&&&&a.com&&&&&&&&&"));
            // A failure whose message holds "ok", here in the site's name, is no success.
            Assert.Equal("创建站点成功", CreateSite("bookshop"));
            Assert.StartsWith("err:<info>", CreateSite("bookshop"));
        }

        [Fact]
        public void CreatesChildSite()
        {
            // Command 16 takes the same fields in the same order as CreateSite's command 5, and
            // command 23 then finds the child site.
            Assert.Equal("创建子站成功", IISdb("16&child1&ftpc1&pw1&D:\\web\\child1&&asp&&4&DefaultAppPool&0&0&c.a.com&index.asp&&&&&&&&true"));
            Assert.Equal("1", IISdb("23&child1"));
        }

        [Fact]
        public void DeletesSiteAndCreatesItAgain()
        {
            Assert.Equal("创建站点成功", CreateSite("site1"));
            // After deletion command 23 answers 0; recreating the site leaves exactly one error
            // element in its location, not one per creation.
            Assert.Equal("删除站点成功", IISdb("7&site1"));
            Assert.Equal("0", IISdb("23&site1"));
            Assert.Equal("创建站点成功", CreateSite("site1"));
            Assert.Single(Location("site1").Descendants("error"));
        }

        [Fact]
        public void StopsAndStartsSite()
        {
            Assert.Equal("创建站点成功", CreateSite("site1"));
            // Command 18 answers 1 for running, 0 for stopped and 2 for unknown. Stopping also
            // sets serverAutoStart to false and drops the site from listing 2.
            Assert.Equal("1", IISdb("18&site1"));
            Assert.Equal("修站点状态成功", IISdb("3&site1&Stop"));
            Assert.Equal("0", IISdb("18&site1"));
            Assert.Equal("false", (string)Site("site1").Attribute("serverAutoStart"));
            Assert.DoesNotContain("site1", IISdb("2"));
            Assert.Equal("修站点状态成功", IISdb("3&site1&Start"));
            Assert.Equal("1", IISdb("18&site1"));
            Assert.Equal("站点不存在_错误", IISdb("3&site2&Stop"));
            Assert.Equal("2", IISdb("18&site2"));
        }

        [Fact]
        public void RenamesSite()
        {
            Assert.Equal("创建站点成功", CreateSite("site1"));
            // Command 4 renames old to new; renaming the old name again gets a not-found text that
            // names it.
            Assert.Equal("修站点名称成功", IISdb("4&site1&site2"));
            Assert.Equal("0", IISdb("23&site1"));
            Assert.Equal("1", IISdb("23&site2"));
            Assert.Equal("网站不存在：site1", IISdb("4&site1&site3"));
        }

        [Fact]
        public void BindsCertificate()
        {
            // A 40-digit hex hash; the 4-digit hash at the end is refused with the parameter
            // error.
            string strHash = "0123456789ABCDEF0123456789ABCDEF01234567";
            Assert.Equal("创建站点成功", CreateSite("site1"));

            Assert.Equal("添加SSL证书成功", IISdb("6&site1&https://a.com&" + strHash));
            Assert.Equal("添加SSL证书成功", IISdb("6&site1&b.com&" + strHash));
            XElement https = Site("site1").Descendants("binding").Single(b => (string)b.Attribute("protocol") == "https");
            Assert.Equal("*:443:b.com", (string)https.Attribute("bindingInformation"));
            Assert.Equal(strHash, (string)https.Attribute("certificateHash"));
            Assert.Contains("\"ssl\":\"" + strHash + "\",\"ssldom\":\"b.com\"", IISdb("2"));
            Assert.Equal("参数错误。", IISdb("6&site1&b.com&0123"));
        }

        [Fact]
        public void ListsStoppedImportedSites()
        {
            Assert.Equal("创建站点成功", CreateSite("old_ObrovikImported"));
            Assert.Equal("创建站点成功", CreateSite("run_ObrovikImported"));
            Assert.Equal("创建站点成功", CreateSite("other"));
            // Listing 8 holds only stopped sites named with _ObrovikImported: while all are
            // running it is empty, and after both stops only old_ObrovikImported appears.
            Assert.Equal("{\"site\":[]}", IISdb("8"));
            Assert.Equal("修站点状态成功", IISdb("3&old_ObrovikImported&Stop"));
            Assert.Equal("修站点状态成功", IISdb("3&other&Stop"));

            string strSites = IISdb("8");
            Assert.StartsWith("{\"site\":[{\"name\":\"old_ObrovikImported\",\"id\":\"6000\",\"serverautostart\":\"False\",\"ftpuser\":\"u_old_ObrovikImported\",", strSites);
            Assert.EndsWith(",\"physicalPath\":\"D://web//old_ObrovikImported//\",\"bind\":[{\"ip\":\"*\",\"port\":\"80\",\"dom\":\"old_ObrovikImported.com\"}]}]}", strSites);
        }

        [Fact]
        public void AnswersSiteId()
        {
            // Command 15 answers a site's id.
            Assert.Equal("2", IISdb("15&FTP_OBROVIK"));
            // An empty answer empties results.ini, so that the last command's answer is not read again.
            Assert.Equal("", IISdb("15&site1"));
        }

        [Fact]
        public void ReadsAndWritesPanelDatabase()
        {
            // The schema already has a welmevan_system row with id 1, since wwwroot reads back
            // from it below.
            string strDb = NewDatabase("UPDATE welmevan_system SET wwwroot = 'D:\\wwwroot', root = 'old' WHERE id = 1;"
                + "INSERT INTO welmevan_php VALUES ('7.4', 'D:\\php74\\php-cgi.exe');"
                + "INSERT INTO welmevan_mysql VALUES ('db1'); INSERT INTO welmevan_mysql VALUES ('db2');"
                + "INSERT INTO welmevan_sqlserver VALUES ('ms1');");

            Assert.Equal("D:\\wwwroot", IISdb("13&" + strDb));
            Assert.Equal("7.4|D:\\php74\\php-cgi.exe*", IISdb("10&" + strDb));
            // Commands 19 and 20 list the mysql and sqlserver names, each followed by '|'.
            Assert.Equal("db1|db2|", IISdb("19&" + strDb));
            Assert.Equal("ms1|", IISdb("20&" + strDb));
            // Command 22 sets the root password, and command 21 reads back a value holding '?' and
            // a quote unchanged.
            Assert.Equal("修改成功", IISdb("22&" + strDb + "&new?pw's"));
            Assert.Equal("new?pw's", IISdb("21&" + strDb));
        }

        [Fact]
        public void InsertsAndDeletesRows()
        {
            string strDb = NewDatabase();

            // Commands 11 and 12 run an insert and a delete written with '@' for spaces.
            Assert.Equal("添加成功", IISdb("11&" + strDb + "&insert@into@welmevan_host(iisid,comm)@values('site1','main')"));
            Assert.Equal("添加成功", IISdb("11&" + strDb + "&insert@into@welmevan_pool@values('pool1','1','4')"));
            // Command 9 lists host iisids, and command 17 answers 1 for 'main', the comm value of
            // the inserted row.
            Assert.Equal("site1|", IISdb("9&" + strDb));
            Assert.Equal("1", IISdb("17&" + strDb + "&main"));
            // Command 14 lists pools as JSON, taking bit and mode from the row's second and third
            // columns.
            Assert.Equal("{\"pool\":[{\"name\":\"pool1\",\"bit\":\"1\",\"mode\":\"4\"}]}", IISdb("14&" + strDb));
            Assert.Equal("删除成功", IISdb("12&" + strDb + "&delete@from@welmevan_pool@where@poolName='pool1'"));
            Assert.Equal("{\"pool\":[]}", IISdb("14&" + strDb));
            // A delete with no WHERE clause gets the failure text, here on a table that is already
            // empty.
            Assert.Equal("删除数据表项失败", IISdb("12&" + strDb + "&delete@from@welmevan_pool"));
        }
    }
}

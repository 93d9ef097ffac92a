/*
 * Runs the DirIIS_Batch program's Main through PanelTest with one '&'-separated argument and
 * checks what it wrote to results.ini, plus its effect on the per-test copy of
 * applicationHost.config or on a fresh panel database. The first field picks the command and the
 * rest are its arguments. For database commands the second field is the database path, and inside
 * SQL or text fields '@' stands for a space. Several tests chain commands so that a later answer
 * confirms an earlier change.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace IIS_DB.Tests
{
    public class DirIIS_BatchTests : PanelTest
    {
        /// <summary>
        /// Fields after the command, as the asserts below read them: site name, pool, an empty
        /// field, ftp user, ftp password, site folder, ftp folder, script list, an empty field,
        /// domains with an optional port, default documents and the 404 page file.
        /// </summary>
        private const string strSite = "3&site1&pool1&&ftpu1&pw1&D:\\web\\site1&D:\\ftp\\site1&php,asp&&a.com,b.com:8080&index.html,default.asp&404.html";

        [Fact]
        public void AnswersUnknownCommandsAndWrongFieldCounts()
        {
            // An unknown number gets the parameter-error answer, and command 4 with no site name
            // gets the wrong-count answer; with no argument at all no results.ini is written, so
            // Run gives null.
            Assert.Equal("参数错误", DirIIS("99"));
            Assert.Equal("传参不正确_失败", DirIIS("4"));
            Assert.Null(DirIIS());
        }

        [Fact]
        public void ListsPoolsAndSites()
        {
            // Pool names each end with '|'; the site listing is JSON with one bind object per
            // binding, split into ip, port and host name.
            Assert.Equal("DefaultAppPool|", DirIIS("1"));
            Assert.Equal("{\"site\":[{\"name\":\"jalranix·主机大师\",\"id\":\"1\",\"bind\":[{\"ip\":\"*\",\"port\":\"8888\",\"dom\":\"\"}]},"
                + "{\"name\":\"FTP_OBROVIK\",\"id\":\"2\",\"bind\":[{\"ip\":\"*\",\"port\":\"21\",\"dom\":\"\"}]}]}", DirIIS("2"));

            // A binding that is no IP endpoint, such as net.pipe, lists as an empty object.
            XDocument config = XDocument.Load(ConfigPath);
            // The new binding goes before the first site's first binding, so its empty object
            // leads that site's bind array; it is saved to ConfigPath before the command runs.
            config.Descendants("binding").First().AddBeforeSelf(new XElement("binding", new XAttribute("protocol", "net.pipe"), new XAttribute("bindingInformation", "*")));
            config.Save(ConfigPath);
            Assert.StartsWith("{\"site\":[{\"name\":\"jalranix·主机大师\",\"id\":\"1\",\"bind\":[{},{\"ip\":\"*\",\"port\":\"8888\",\"dom\":\"\"}]},", DirIIS("2"));
        }

        [Fact]
        public void CreatesSiteWithFtpDirectoryBindingsDocumentsAnd404()
        {
            // '1' is the success answer for command 3.
            Assert.Equal("1", DirIIS(strSite));

            XElement site = Site("site1");
            // The copied config holds only sites 1 and 2, yet the new site gets id 6000.
            Assert.Equal("6000", (string)site.Attribute("id"));
            Assert.Equal("pool1", (string)site.Element("application").Attribute("applicationPool"));
            // a.com has no port and gets 80, while b.com:8080 keeps its own.
            Assert.Equal(new[] { "*:80:a.com", "*:8080:b.com" }, site.Descendants("binding").Select(b => (string)b.Attribute("bindingInformation")));
            // The ftp user becomes a virtual directory under FTP_OBROVIK, with its own
            // authorization location limited to that user.
            XElement ftp = Site("FTP_OBROVIK").Descendants("virtualDirectory").Single(v => (string)v.Attribute("path") == "/ftpu1");
            Assert.Equal("D:\\ftp\\site1", (string)ftp.Attribute("physicalPath"));
            Assert.Equal("pw1", (string)ftp.Attribute("password"));
            Assert.Equal("ftpu1", (string)Location("FTP_OBROVIK/ftpu1").Descendants("authorization").Single().Element("add").Attribute("users"));
            XElement web = Location("site1").Element("system.webServer");
            Assert.Equal(new[] { "index.html", "default.asp" }, web.Descendants("files").Elements().Select(f => (string)f.Attribute("value")));
            // The 404 path is the site folder and the page name joined by a backslash.
            Assert.Equal("D:\\web\\site1\\404.html", (string)web.Element("httpErrors").Element("error").Attribute("path"));
            Assert.Equal("ftpu1", (string)web.Descendants("anonymousAuthentication").Single().Attribute("userName"));
            // After creation the site exists (command 4 answers 1) and is started (command 10
            // answers 1).
            Assert.Equal("1", DirIIS("4&site1"));
            Assert.Equal("1", DirIIS("10&site1"));
        }

        [Fact]
        public void CreateSiteRefusesMissingFieldsUnsafePathsAndTakenNames()
        {
            // An empty ftp user field gives the parameter error.
            Assert.Equal("参数错误", DirIIS("3&site1&pool1&&&pw1&D:\\web\\site1&D:\\ftp\\site1&&&a.com&&"));
            // System folders are refused even when written with repeated backslashes, and a path
            // without a drive letter is refused too.
            Assert.Equal("不安全的路径", DirIIS("3&site1&pool1&&ftpu1&pw1&C:\\Windows\\web&D:\\ftp\\site1&&&a.com&&"));
            Assert.Equal("不安全的路径", DirIIS("3&site1&pool1&&ftpu1&pw1&C:\\\\\\Windows\\web&D:\\ftp\\site1&&&a.com&&"));
            Assert.Equal("不安全的路径", DirIIS("3&site1&pool1&&ftpu1&pw1&/var/www&D:\\ftp\\site1&&&a.com&&"));
            // None of the refused calls left a site in the config.
            Assert.Null(Site("site1"));
            // FTP_OBROVIK is already taken, so this creation fails.
            Assert.Contains("失败", DirIIS("3&FTP_OBROVIK&pool1&&ftpu1&pw1&D:\\web\\site1&D:\\ftp\\site1&&&a.com&&"));
            // A failure whose message holds "ok", here in the site's name, is no success.
            Assert.Equal("1", DirIIS("3&bookshop&pool1&&ftpu1&pw1&D:\\web\\book&D:\\ftp\\book&&&a.com&&"));
            // The second create fails because the first one took the name.
            Assert.Contains("失败", DirIIS("3&bookshop&pool1&&ftpu1&pw1&D:\\web\\book&D:\\ftp\\book&&&a.com&&"));
        }

        [Fact]
        public void TellsWhetherSiteExists()
        {
            // The name match ignores letter case.
            Assert.Equal("1", DirIIS("4&JALRANIX·主机大师"));
            Assert.Equal("0", DirIIS("4&site1"));
        }

        [Fact]
        public void FindsPanelSiteFolder()
        {
            // Command 9 answers the folder of the panel's own site; once IISdbInterface has
            // deleted that site, it answers an error text.
            Assert.Equal("D:\\jalranix\\wwwroot", DirIIS("9"));
            Assert.Equal("删除站点成功", IISdb("7&jalranix·主机大师"));
            Assert.Equal("主机大师站点不存在  获取信息失败", DirIIS("9"));
        }

        [Fact]
        public void ReportsAndStartsSiteState()
        {
            // Command 10 answers 1 for started, 0 for stopped and 2 for a name not in the config.
            Assert.Equal("1", DirIIS("10&FTP_OBROVIK"));
            Assert.Equal("修站点状态成功", IISdb("3&FTP_OBROVIK&Stop"));
            Assert.Equal("0", DirIIS("10&FTP_OBROVIK"));
            // Command 17 starts the site and writes an empty answer, not a missing file; an
            // unknown site gets an error text.
            Assert.Equal("", DirIIS("17&FTP_OBROVIK"));
            Assert.Equal("1", DirIIS("10&FTP_OBROVIK"));
            Assert.Equal("2", DirIIS("10&site1"));
            Assert.Equal("站点不存在_错误", DirIIS("17&site1"));
        }

        [Fact]
        public void ListsIsapiCgiRestrictions()
        {
            // Each ISAPI/CGI restriction is written as description|flag and ended by '*'; only ASP
            // carries true.
            Assert.Equal("ASP|true*ASP.NET4.0_64|false*ASP.NET4.0_32|false*ASP.NET2.0_64|false*ASP.NET2.0_32|false*", DirIIS("11"));
        }

        [Fact]
        public void CreatesAndSetsPools()
        {
            // Command 12 answers 0 or 1 for whether a pool exists, and command 13 creates one from
            // name, version field, mode and 32-bit flag: 4 gives v4.0, classic gives Classic and
            // true gives True.
            Assert.Equal("0", DirIIS("12&pool2"));
            Assert.Equal("1", DirIIS("13&pool2&4&classic&true"));
            Assert.Equal("1", DirIIS("12&pool2"));
            Assert.Equal("{\"pool\":[{\"name\":\"DefaultAppPool\",\"ver\":\"v4.0\",\"mode\":\"Integrated\",\"bit\":\"False\"},"
                + "{\"name\":\"pool2\",\"ver\":\"v4.0\",\"mode\":\"Classic\",\"bit\":\"True\"}]}", IISdb("1"));

            // Command 18 changes an existing pool found regardless of case: 3 gives v2.0, and the
            // two 0 fields give Integrated and False. An unknown pool gets an error text.
            Assert.Equal("1", DirIIS("18&POOL2&3&0&0"));
            Assert.Contains("{\"name\":\"pool2\",\"ver\":\"v2.0\",\"mode\":\"Integrated\",\"bit\":\"False\"}", IISdb("1"));
            Assert.Equal("程序池不存在", DirIIS("18&pool3&4&1&1"));
        }

        [Fact]
        public void ReadsAndWritesPanelDatabase()
        {
            // The host row gives site1 as iisid and 'main' as comm, both checked by command 16
            // below.
            string strDb = NewDatabase("INSERT INTO welmevan_host (iisid, comm) VALUES ('site1', 'main');");

            Assert.Equal("添加成功", DirIIS("6&" + strDb + "&insert@into@welmevan_php@values('7.4','D:\\php74\\php-cgi.exe')"));
            // Command 5 lists php rows as version|path, each ended by '*'.
            Assert.Equal("7.4|D:\\php74\\php-cgi.exe*", DirIIS("5&" + strDb));
            Assert.Equal("修改成功", DirIIS("22&" + strDb + "&update@welmevan_system@set@wwwroot='D:\\wwwroot',defaultdoc='index.html|index.php',"
                + "root='rootpw',sqlinstance='MSSQLSERVER',sqlpath='D:\\mssql'@where@id=1"));
            // Commands 7, 8, 14, 20 and 21 each read one welmevan_system column written above:
            // wwwroot, defaultdoc, root, sqlinstance and sqlpath.
            Assert.Equal("D:\\wwwroot", DirIIS("7&" + strDb));
            Assert.Equal("index.html|index.php", DirIIS("8&" + strDb));
            Assert.Equal("rootpw", DirIIS("14&" + strDb));
            Assert.Equal("MSSQLSERVER", DirIIS("20&" + strDb));
            Assert.Equal("D:\\mssql", DirIIS("21&" + strDb));
            // Command 16 answers 1 only for an iisid; 'main' is a comm value, so it answers 0.
            Assert.Equal("1", DirIIS("16&" + strDb + "&site1"));
            Assert.Equal("0", DirIIS("16&" + strDb + "&main"));
        }

        [Fact]
        public void FindsPoolInDatabase()
        {
            string strDb = NewDatabase("INSERT INTO welmevan_pool VALUES ('pool1', '1', '4');");

            // Command 15 looks a pool up by the first column of welmevan_pool.
            Assert.Equal("1", DirIIS("15&" + strDb + "&pool1"));
            Assert.Equal("0", DirIIS("15&" + strDb + "&pool2"));
        }

        [Fact]
        public void AnswersDatabaseErrors()
        {
            string strDb = NewDatabase();

            // A database path that does not exist fails without creating the file, and an update
            // on a table not in the schema also fails.
            Assert.EndsWith("失败", DirIIS("7&" + strDb + ".missing"));
            Assert.EndsWith("失败", DirIIS("22&" + strDb + "&update@welmevan_nothing@set@root='x'"));
            Assert.False(System.IO.File.Exists(strDb + ".missing"));
        }

        [Fact]
        public void EncryptsWithDefaultKey()
        {
            // Command 19 encrypts its second field with EncryptCore's default key after '@'
            // becomes a space, as the decrypted text shows.
            string strAnswer = DirIIS("19&主机大师@pass");

            // Rebuilds the key the way AesEncrypt does: UTF-8 bytes zero-padded or cut to 32, with
            // the first 16 as the IV.
            byte[] key = new byte[32];
            byte[] keyData = Encoding.UTF8.GetBytes("jalranix·主机大师·DirIIS_Batch");
            Array.Copy(keyData, key, Math.Min(keyData.Length, 32));
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plain = aes.DecryptCbc(Convert.FromBase64String(strAnswer), key.Take(16).ToArray(), PaddingMode.PKCS7);
                Assert.Equal("主机大师 pass", Encoding.UTF8.GetString(plain));
            }
        }
    }
}

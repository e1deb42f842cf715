using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void ConfigurationDefaultsThenSavesSecretsEncryptedAndLoadsThemPlain()
        {
            string file = Path.Combine(ConfigurationHelper.AppDataFolder, "Server.xml");
            lock (Configuration.LockObj)
            {
                var running = Configuration.Current;
                Directory.CreateDirectory(ConfigurationHelper.AppDataFolder);
                File.Delete(file);
                Configuration.Current = null;
                Assert.False(Configuration.Current.IsConfigured);

                var config = new Configuration
                {
                    IsConfigured = true,
                    InstallerFlag = true,
                    Host = new Configuration.HostConf { Uri = "127.0.0.1", Port = 5443, UseHttps = true },
                    Database = new Configuration.DatabaseConf { SqlProvider = SqlProvider.Postgre, ConnectionString = "Host=127.0.0.1;Password=db-secret" }
                };
                config.UpdatesConfig.Components.Add(new UpdateComponent { Name = UpdateComponentName.SNS, Mode = ComponentUpdateMode.UpdateOnly });
                config.UpdatesConfig.Components[0].Proxy.Password = "proxy-secret";
                config.Save();

                string text = File.ReadAllText(file);
                Assert.DoesNotContain("db-secret", text);
                Assert.DoesNotContain("proxy-secret", text);

                Configuration.Current = null;
                var loaded = Configuration.Current;
                Assert.True(loaded.IsConfigured);
                Assert.True(loaded.InstallerFlag);
                Assert.Equal(5443, loaded.Host.Port);
                Assert.Equal(SqlProvider.PostgreSQL, loaded.Database.SqlProvider);
                Assert.Equal("Host=127.0.0.1;Password=db-secret", loaded.Database.ConnectionString);
                Assert.Equal(UpdateComponentName.Server, loaded.UpdatesConfig.Components[0].Name);
                Assert.Equal("proxy-secret", loaded.UpdatesConfig.Components[0].Proxy.Password);

                File.Delete(file);
                Configuration.Current = running;
            }
        }

        private static AuthenticationHeaderValue Basic(Encoding encoding, string text)
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(encoding.GetBytes(text)));
        }

        [Fact]
        public void BasicAuthHeaderParsesUtf16AndUtf8Forms()
        {
            var helper = new BasicAuthHeaderHelper();

            var generated = helper.Generate(new BasicAuthData("admin", "hash", "token"));
            var withToken = (BasicAuthData)helper.Parse(generated);
            Assert.Equal(("admin", "hash", "token"), (withToken.Username, withToken.PasswordHash, withToken.TokenHash));

            var utf8 = (BasicAuthData)helper.Parse(Basic(Encoding.UTF8, "admin:hash"));
            Assert.Equal(("admin", "hash", (string)null), (utf8.Username, utf8.PasswordHash, utf8.TokenHash));
        }

        [Fact]
        public void BasicAuthHeaderRefusesMalformedHeaders()
        {
            var helper = new BasicAuthHeaderHelper();
            Assert.Null(helper.Parse(new AuthenticationHeaderValue("basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("a:b")))));
            Assert.Null(helper.Parse(new AuthenticationHeaderValue("Basic", "%%%not base64")));
            Assert.Null(helper.Parse(Basic(Encoding.UTF8, "admin")));
            Assert.Null(helper.Parse(Basic(Encoding.UTF8, ":hash")));
            Assert.Null(helper.Parse(Basic(Encoding.Unicode, "a:b:c:d")));
            Assert.Null(helper.Generate("not auth data"));
        }

        [Fact]
        public void SessionAuthHeaderRoundTripsAndRefusesOthers()
        {
            var helper = new SessionAuthHeaderHelper();
            var sid = Guid.NewGuid();
            var header = helper.Generate(sid);
            Assert.Equal("Session", header.Scheme);
            Assert.Equal(sid, helper.Parse(header));

            Assert.Null(helper.Parse(new AuthenticationHeaderValue("Basic", header.Parameter)));
            Assert.Null(helper.Parse(new AuthenticationHeaderValue("Session", "AAAA")));
            Assert.Null(helper.Generate("not a guid"));
        }

        [Fact]
        public void Sha256HasherHashesUtf16AndChecksPasswords()
        {
            var hasher = new Sha256Hasher();
            Assert.Equal("13e228567e8249fce53337f25d7970de3bd68ab2653424c7b8f9fd05e33caedf", hasher.Hash("abc"));
            Assert.Equal("0eda9bdc9be5f2245651f6f80d9414f017daa3d0b1c13dcb00e98e3224167a81", Sha256Hasher.GetSaltyPasswordHash("secret"));
            var guid = Guid.NewGuid();
            Assert.Equal(hasher.Hash(guid.ToByteArray()), hasher.Hash(guid));

            Assert.True(Sha256Hasher.IsPasswordStrongEnough("Abcdef1!"));
            Assert.False(Sha256Hasher.IsPasswordStrongEnough("Abcdefg!"));
            Assert.False(Sha256Hasher.IsPasswordStrongEnough("abcdef1!"));
            Assert.False(Sha256Hasher.IsPasswordStrongEnough("Abcdef12"));
            Assert.True(hasher.IsValidCharacters("plain ascii"));
            Assert.False(hasher.IsValidCharacters("tab\there"));
            Assert.False(hasher.IsValidCharacters("пароль"));
        }

        [Fact]
        public void PasswordGeneratorFollowsItsRules()
        {
            for (int i = 0; i < 20; i++)
            {
                string password = PasswordGenerator.GeneratePassword(12, samAccountName: "admin", displayName: "John Smith");
                Assert.Equal(12, password.Length);
                Assert.True(PasswordGenerator.PasswordIsValid(password, true, true, true, true, false, "admin", "John Smith"));
                Assert.DoesNotContain("admin", password, StringComparison.OrdinalIgnoreCase);
            }
            Assert.False(PasswordGenerator.PasswordIsValid("xxADMINxx1!a", true, true, true, true, false, "admin", null));
            Assert.False(PasswordGenerator.PasswordIsValid("Smith12!abc", true, true, true, true, false, null, "John Smith"));
            Assert.Throws<ArgumentException>(() => PasswordGenerator.GeneratePassword(5));
            Assert.Throws<ArgumentException>(() => PasswordGenerator.GeneratePassword(8, false, false, false, false));
        }

        public class Item
        {
            public string Name { get; set; }
            public List<int> Values { get; set; }
        }

        [Fact]
        public void XmlExtensionsRoundTripThroughStringAndFile()
        {
            var item = new Item { Name = "first", Values = new List<int> { 1, 2, 3 } };
            var back = XmlExtensions.FromXmlString<Item>(item.ToXmlString());
            Assert.Equal(item.Name, back.Name);
            Assert.Equal(item.Values, back.Values);

            string file = Path.Combine(TestEnvironment.DataHome, "item.xml");
            item.Save(file);
            Assert.Equal(item.Values, XmlExtensions.Load<Item>(file).Values);
            Assert.Equal("first", Xml<Item>.Load(file).Name);
        }
    }
}

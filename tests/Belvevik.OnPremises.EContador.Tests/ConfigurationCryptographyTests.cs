using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography;
using Xunit;

namespace Belvevik.OnPremises.EContador.Tests
{
    public class ConfigurationCryptographyTests
    {
        [Fact]
        public void DecryptsWhatTheEncryptToolWrote_AndAnAbsentKeyGivesItsName()
        {
            var cryptography = new ConfigurationCryptography();

            Assert.Equal("usuario.pervasive", cryptography.GetConfigCriptografado("UserPervasive"));
            Assert.Equal("PasswordPervasive", cryptography.GetConfigCriptografado("PasswordPervasive"));
        }
    }
}

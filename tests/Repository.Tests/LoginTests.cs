/*
 * Checks, without a database, that both user factories hash a password as Base64 of SHA-1 over its
 * ASCII bytes, and that the hash is case-sensitive.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Repository;
using Xunit;

namespace Repository.Tests
{
    public class LoginTests
    {
        [Fact]
        public void HashCode_IsBase64OfSha1OverAsciiBytes_InBothLoginPaths()
        {
            string expected = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes("hemmelig")));

            Assert.Equal(expected, new User_Factory().HashCode("hemmelig"));
            Assert.Equal(expected, new UserFactory().HashCode("hemmelig"));
            Assert.NotEqual(expected, new UserFactory().HashCode("Hemmelig"));
        }
    }
}

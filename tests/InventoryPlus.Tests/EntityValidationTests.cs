using Business.Entities.Entities;
using LocalResources;
using Xunit;

namespace InventoryPlus.Tests
{
    public class EntityValidationTests
    {
        [Fact]
        public void UserWithoutNameFailsWithRequiredFieldText()
        {
            var user = new Users { Password = "1", LocalCulture = "en-US" };

            Assert.Equal(ErrorResources.RequiredField, user["Username"]);
            Assert.Equal(string.Empty, user["Password"]);

            user.Username = "admin";
            Assert.Equal(string.Empty, user["Username"]);
            Assert.Equal(string.Empty, user.Error);
        }

        [Fact]
        public void ItemNameLongerThanItsLimitFails()
        {
            var item = new Items { name = new string('x', 91) };

            Assert.NotEqual(string.Empty, item["name"]);
        }
    }
}

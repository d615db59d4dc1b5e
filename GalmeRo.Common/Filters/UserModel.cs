/*
 * User id and name pair; the empty constructor leaves both null for initializer use.
 */
namespace GalmeRo.Common.Filters
{
    public class UserModel
    {
        public UserModel()
        { }

        public UserModel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; set; }

        public string Name { get; set; }
    }
}

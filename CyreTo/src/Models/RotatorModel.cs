/*
 * Holds one rotator entry with an image string and an optional sku, id and name. The constructors
 * set either only Image, or Image, Id and Name; Sku is never set by a constructor and has to be
 * assigned through its property.
 */
namespace CyreTo.Models
{
    public class RotatorModel
    {
        public RotatorModel(string imagestr)
        {
            Image = imagestr;
        }
        public RotatorModel(string imagestr, string id, string name)
        {
            Image = imagestr;
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The empty constructor leaves every property null.
        /// </summary>
        public RotatorModel()
        {
        }

        private string _image;
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        private string _sku;

        public string Sku
        {
            get
            {
                return _sku;
            }
            set
            {
                _sku = value;
            }
        }

        public string Id { get; set; }

        public string Name { get; set; }
    }
}

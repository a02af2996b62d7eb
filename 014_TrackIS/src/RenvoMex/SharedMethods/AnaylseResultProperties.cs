/*
 * Holds a property name paired with its integer id; both properties are plain get/set wrappers
 * over private fields with no checks, so a null name and any id are accepted.
 */
namespace TrackIS.SharedMethods
{
    public class AnaylseResultProperties
    {
        private string propertyName;
        private int propertyId;

        /// <summary>
        /// Gets/sets PropertyName.
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
            set { propertyName = value; }
        }

        /// <summary>
        /// Gets/sets PropertyID.
        /// </summary>
        public int PropertyId
        {
            get { return propertyId; }
            set { propertyId = value; }
        }
    }
}

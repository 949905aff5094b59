/*
 * Describes payload files by name and by the package they belong to; the Package property holds a
 * string, not a Package object.
 */
namespace BootstrapperUX.Models
{
    public class Payload
    {
        public string Name { get; set; }

        public string Package { get; set; }
    }

    public class InfPayload : Payload
    {
        public InfPayload() : base()
        {
            
        }
    }

    public class InfComponentPayload : InfPayload
    {
        public InfComponentPayload() : base()
        {
            
        }
    }

    public class InfExtensionPayload : InfPayload
    {
        /// <summary>
        /// Only this subclass carries an INF path.
        /// </summary>
        public string InfPath { get; set; }

        public InfExtensionPayload() : base()
        {

        }
    }
}

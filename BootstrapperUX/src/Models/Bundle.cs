/*
 * Holds a bundle's display name, per-machine flag and its packages keyed by string.
 */
using System.Collections.Generic;

namespace BootstrapperUX.Models
{
    public class Bundle
    {
        public string DisplayName { get; set; }
        public bool PerMachine { get; set; }
        public Dictionary<string, Package> Packages { get; set; }
    }
}

/*
 * Describes a bundle package and the payload files that belong to it. The Inf subclasses add no
 * members and tell package kinds apart only by type.
 */
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Collections.Generic;

namespace BootstrapperUX.Models
{
    public class Package
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Description  { get; set; }
        public bool DisplayInternalUI  { get; set; }
        public string ProductCode { get; set; }
        public string Version  { get; set; }
        public string LogPathVariable  { get; set; }
        public LaunchAction PlanAction { get; set; }
        public List<Payload> Payloads { get; set; }
        
        public Package()
        {
            // Starts empty so payloads can be added without a null check.
            Payloads = new List<Payload>();
        }
    }

    public class InfPackage : Package
    {
        public InfPackage()
        {

        }
    }

    /// <summary>
    /// Extends InfPackage, so a type check for InfPackage also matches this class and
    /// InfExtensionPackage.
    /// </summary>
    public class InfComponentPackage : InfPackage
    {
        public InfComponentPackage() : base()
        {

        }
    }

    public class InfExtensionPackage : InfPackage
    {
        public InfExtensionPackage() : base()
        {

        }
    }
}

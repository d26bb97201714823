/*
 * A container's description id and administrative properties. The address sits two levels down, in
 * AdministrativeProperties.Address, and either level can be null, so a reader must check both.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBContainer
    {
        public string DescriptionID { get; set; }
        public ContainerAdministrativeProperties AdministrativeProperties { get; set; }

        public class ContainerAdministrativeProperties
        {
            public ContainerAddress Address { get; set; }
        }

        public class ContainerAddress
        {
            public string AddressLine1 { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
        }
    }
}

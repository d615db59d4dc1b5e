/*
 * Role record whose Id defaults to a new GUID string; the name constructor also derives an
 * upper-invariant normalized name and a fresh concurrency stamp.
 */
using System;

namespace GalmeRo.Common.UserAuth
{
    public class MasterAppRole
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        
        public string Name { get; set; }
        
        public string NormalizedName { get; set; }
        public string ConcurrencyStamp { get; set; }
        
        public MasterAppRole()
        {
        }

        public MasterAppRole(string name)
        {
            Name = name;
            // ToUpperInvariant is called directly, so a null name throws here.
            NormalizedName = name.ToUpperInvariant();
            ConcurrencyStamp = Guid.NewGuid().ToString();
        }
    }
}

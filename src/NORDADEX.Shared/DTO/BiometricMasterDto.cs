/*
 * A biometric machine's connection settings. Only IPAddress is required, Port is kept as text, and
 * new records start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class BiometricMasterDto
    {
        public long Id { get; set; }
        [Required]
        public string IPAddress { get; set; }
        public string Port { get; set; }
        public string MachineType { get; set; }
        public bool IsActive { get; set; } = true;
    }
}

/*
 * Supplies a fixed two-entry id-and-name lookup through GetData; each call builds a fresh list, so
 * callers may change it freely.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public class AuthenticationPathDeviceTypeDto
    {
        public static List<AuthenticationPathDeviceTypeDto> GetData()
        {
            return new List<AuthenticationPathDeviceTypeDto>()
            {
                new AuthenticationPathDeviceTypeDto()
                {
                    Id = 0,
                    Name = "Terminal de controlo"
                },
                new AuthenticationPathDeviceTypeDto()
                {
                    Id = 1,
                    Name = "Terminal de movimentos"
                }
            };
        }

        /// <summary>
        /// A new instance defaults to Id 1, the second GetData entry, not the first.
        /// </summary>
        [Key]
        public int Id { get; set; } = 1;
        public string Name { get; set; } = string.Empty;
    }
}

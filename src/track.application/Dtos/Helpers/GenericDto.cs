/*
 * Generic id, number and name triple; unlike the rows that use Guid.Empty, each new instance gets
 * its own Guid.NewGuid() as Id.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class GenericDto
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; } = 0;
        public string Name { get; set; } = string.Empty;
    }
}

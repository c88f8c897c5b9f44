/*
 * Supplies a fixed three-entry lookup of ids 0 to 2 with names through GetData; each call returns
 * a new list, so edits by one caller never reach another.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public class AuthenticationPathRuleDto
    {
        public static List<AuthenticationPathRuleDto> GetData()
        {
            return new List<AuthenticationPathRuleDto>()
            {
                new AuthenticationPathRuleDto()
                {
                    Id = 0,
                    Name = "Ordem"
                },
                new AuthenticationPathRuleDto()
                {
                    Id = 1,
                    Name = "Movimentos pares"
                },
                new AuthenticationPathRuleDto()
                {
                    Id = 2,
                    Name = "Movimentos de saída"
                }
            };
        }

        /// <summary>
        /// The default Id of 1 matches the middle GetData entry; Id 0 must be set explicitly.
        /// </summary>
        [Key]
        public int Id { get; set; } = 1;
        public string Name { get; set; } = string.Empty;
    }
}

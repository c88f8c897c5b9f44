/*
 * Supplies a fixed id-and-name list of four sport access zone types with ids 1 to 4; each GetData
 * call builds a new list, so callers can change it without affecting other callers.
 */
using System.Collections.Generic;

namespace track.application.Dtos.Helpers;

public class SportAccessZoneTypeDto
{

    public int Id { get; set; }

    public string Name { get; set; }

    public static List<SportAccessZoneTypeDto> GetData()
    {
        return new List<SportAccessZoneTypeDto>() { 
            new SportAccessZoneTypeDto() { Id = 1, Name = "Turmas"},
            new SportAccessZoneTypeDto() { Id = 2, Name = "Aulas"},
            new SportAccessZoneTypeDto() { Id = 3, Name = "Preço"},
            new SportAccessZoneTypeDto() { Id = 4, Name = "Entradas"}
        };
    }
}

/*
 * A contingent type that declares no properties.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ContingentDto
    {
    }
}

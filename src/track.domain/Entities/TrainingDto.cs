/*
 * Carries one training entry: the id of the employee it belongs to and the training's name.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class TrainingDto
    {
        public Guid IdEmployee { get; set; }
        public string Name { get; set; }
    }
}

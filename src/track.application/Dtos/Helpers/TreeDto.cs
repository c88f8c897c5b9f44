/*
 * Node of a parent-linked tree: the nullable FatherId links a node to another node's Id, and
 * HasChildren marks nodes with further levels. New nodes start expanded with empty RhNumber and
 * FatherName.
 */
using System;
using track.domain.Enums;

namespace track.application.Dtos.Helpers;

public class TreeDto
{
    public Guid Id { get; set; }
    public Guid? FatherId { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public TreeChildType Type { get; set; }
    public bool HasChildren { get; set; }

    public string RhNumber { get; set; } = string.Empty;

    public string FatherName { get; set; } = string.Empty;

    public bool Expanded { get; set; } = true;
}

/*
 * Describes one node of a menu tree, holding text, resource key, icons, target URL, a single roles
 * string and a separator flag, with child nodes nested in SubItems.
 */
using System.Collections.Generic;

namespace track.application.Dtos.Helpers
{
    public class MenuItem
    {
        public string Id { get; set; } = string.Empty;

        public string Text { get; set; } = string.Empty;

        public string ResourceKey { get; set; } = string.Empty;

        public string Icon { get; set; } = string.Empty;

        public string IconSelected { get; set; } = string.Empty;

        public string Url { get; set; } = string.Empty;

        public string Roles { get; set; } = string.Empty;

        public bool IsSeparator { get; set; } = false;

        /// <summary>
        /// Starts as an empty list so code walking the tree can recurse without null checks; a leaf
        /// simply has no sub-items.
        /// </summary>
        public List<MenuItem> SubItems { get; set; } = new List<MenuItem>();
    }

}

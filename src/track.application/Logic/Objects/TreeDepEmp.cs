/*
 * Carries a tree node's id, type code, name, number, image index and selection flag, and packs
 * some of them into an object array used as drag data.
 */
using System;

namespace track.application.Logic.Objects
{
    public class TreeDepEmp
    {
        public TreeDepEmp(Guid id, int type, string name, string number, int imageIndex)
        {
            this.Id = id;
            this.Type = type;
            this.Name = name;
            this.ImageIndex = imageIndex;
            this.Number = number;
            this.Selected = false;
        }

        public object DragData
        {
            // Builds a fresh array on each read, in the order Id, Type, Name, Number, Selected, so
            // later changes show; ImageIndex is left out.
            get { return new object[] { Id, Type, Name, Number, Selected }; }
        }

        public Guid Id { set; get; }

        public int Type { set; get; }

        public string Name { set; get; }

        public int ImageIndex { get; set; }

        public string Number { get; set; }

        public bool Selected { get; set; }
    }
}

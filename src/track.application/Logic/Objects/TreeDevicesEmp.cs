/*
 * Carries a tree node with an id, name, date range, image index and selection flag, and exposes
 * only its id, name and two dates as an object array for dragging.
 */
using System;

namespace track.application.Logic.Objects
{
    public class TreeDevicesEmp
    {
        public TreeDevicesEmp(Guid id, string name, DateTime beginDate, DateTime endDate, int imageIndex)
        {
            this.Id = id;
            this.Name = name;
            this.BeginDate = beginDate;
            this.EndDate = endDate;
            // Type and Number are not set by this constructor, so they stay 0 and null until
            // assigned.
            this.Selected = false;
            this.ImageIndex = imageIndex;
        }

        public object DragData
        {
            get { return new object[] { Id, Name, BeginDate, EndDate }; }
        }

        public Guid Id { set; get; }

        public int Type { set; get; }

        public string Name { set; get; }

        public int ImageIndex { get; set; }

        public string Number { get; set; }

        public bool Selected { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}

/*
 * Plain message record whose string members have no initializer and so stay null until set;
 * SendDate starts at DateTime.MinValue.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class MessageViewModel
    {
        public string Id { get; set; }

        public string IdEmployeeWhoSent { get; set; }

        public string SenderName { get; set; }

        public string Content { get; set; }

        public DateTime SendDate { get; set; }

        public bool WasRead { get; set; }

        public string SenderPhotoUrl { get; set; }
    }
}

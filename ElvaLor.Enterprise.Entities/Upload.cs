/*
 * An uploaded item with an Int64 key, type, metadata text, raw bytes, optional user and screen
 * GUIDs, a backup file name and its related events.
 */
using System;
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities
{
	public class Upload
	{
        public Int64 ID { get; set; }
        public virtual ICollection<Event> Events { get; set; }
        public UploadType Type { get; set; }
        public string Metadata { get; set; }
        public Byte[] UploadData { get; set; }
        public Guid? UserGUID { get; set; }
        public String BackupFileName { get; set; }
        public Guid? ScreenGUID { get; set; }
        public bool? IsRelated { get; set; }
    }
}

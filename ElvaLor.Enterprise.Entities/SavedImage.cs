/*
 * Stored image with an optional organization unit link; IsReady is computed rather than mapped to
 * a column and is true once ImageData holds bytes.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ElvaLor.Enterprise.Entities
{
    public class SavedImage
    {
        public int    ID         { get; set; }
        public string Name       { get; set; }
        public string Comment    { get; set; }
        public byte[] ImageData  { get; set; }

        public virtual int? OrganizationUnitId { get; set; }

        [ForeignKey("OrganizationUnitId")]
        public virtual OrganizationUnit OrganizationUnit { get; set; }

        [NotMapped]
        public bool IsReady => ImageData != null;
    }
}

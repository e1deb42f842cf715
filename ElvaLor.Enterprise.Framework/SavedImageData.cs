/*
 * Reads a binary snapshot made of a fixed header followed by a run of profile items, and compares
 * two such snapshots by item hash. LoadFromBytes and LoadFromStream fill HeaderVersion, PISize and
 * ProfileItems. CompareTo reads those from both objects, so both must be loaded first.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Framework
{
    public class SavedImageData
    {
        public uint HeaderVersion { get; set; }
        public uint PISize { get; set; }
        public List<ProfileInfoItem> ProfileItems { get; set; }

        private const UInt64 MAGIC = 12370169555311111083;

        /// <summary>
        /// Header layout: an 8-byte magic value, the version, the item section's byte length, then
        /// four skipped 32-bit values, 32 bytes in all. A wrong magic returns false before the
        /// version and size are read.
        /// </summary>
        private bool ReadHeader(BinaryReader br)
        {
            UInt64 magic = br.ReadUInt64();
            if (magic != MAGIC)
            {
                return false;
            }
            this.HeaderVersion = br.ReadUInt32();
            this.PISize = br.ReadUInt32();
            br.ReadUInt32();
            br.ReadUInt32();
            br.ReadUInt32();
            br.ReadUInt32();
            return true;
        }

        public bool LoadFromBytes(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            return LoadFromStream(ms);
        }

        public bool LoadFromStream(Stream stream)
        {
            // Replaced on every call, so a failed load leaves an empty or partial list, never the
            // previous one.
            ProfileItems = new List<ProfileInfoItem>();
            try
            {
                BinaryReader br = new BinaryReader(stream);
                if (!ReadHeader(br))
                    return false;
                // PISize counts bytes after the header. With the header ending at 32 and PISize
                // 100, items are read until position 132, and a last item that runs past that is
                // still kept.
                long endPos = stream.Position + PISize;
                while (stream.Position < endPos)
                {
                    var ppi = new ProfileInfoItem(br);
                    ProfileItems.Add(ppi);
                }
            }
            catch (Exception)
            {
                // A truncated stream, or a non-seekable one whose Position throws, ends up here.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Items match by Hash alone: this {A, B} and other {B, C} give ItemsGone {A} and
        /// ItemsAppeared {C}. Every copy of a shared hash is removed. Both lists are copies, so
        /// neither object's ProfileItems changes. When the lower version is 0, only Version is set.
        /// </summary>
        public ComparisonResultV1 CompareTo(SavedImageData other)
        {
            ComparisonResultV1 res = new ComparisonResultV1();
            res.Version = Math.Min(this.HeaderVersion, other.HeaderVersion);
            if (res.Version >= 1)
            {
                SavedImageData.ProfileInfoItemsComparer cmp = new SavedImageData.ProfileInfoItemsComparer();
                List<ProfileInfoItem> items1 = new List<ProfileInfoItem>(this.ProfileItems);
                List<ProfileInfoItem> items2 = new List<ProfileInfoItem>(other.ProfileItems);
                List<ProfileInfoItem> sameItems = items1.Intersect(items2, cmp).ToList();
                items1.RemoveAll(p => sameItems.Contains(p, cmp));
                items2.RemoveAll(p => sameItems.Contains(p, cmp));
                res.ItemsAppeared = items2;
                res.ItemsGone = items1;
            }
            return res;
        }

        public SavedImageData()
        { }

        private class ProfileInfoItemsComparer : IEqualityComparer<ProfileInfoItem>
        {
            public bool Equals(ProfileInfoItem x, ProfileInfoItem y)
            {
                return x.Hash.Equals(y.Hash);
            }

            public int GetHashCode(ProfileInfoItem obj)
            {
                if (obj.Hash == null)
                    return 0;
                return obj.Hash.GetHashCode();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// returns comparison result with previous profile
    /// includes two lists of item set change:
    /// gone - items which were found in the initial profile, but are no longer exist
    /// new - items which were not found in initial profile, but now there are
    /// </summary>
    [Serializable]
    public class ComparisonResultV1
    {
        /// <summary>
        /// Needed by the binary formatter and for building an empty result.
        /// </summary>
        public ComparisonResultV1 ()
        {}

        /// <summary>
        /// Returns null on any failure, including a type the binder rejects, rather than throwing.
        /// </summary>
        public static ComparisonResultV1 FromBytes( byte[] data )
        {
            MemoryStream ms = new MemoryStream( data );
            // The binder allows only the comparison types; any other type in the data aborts the
            // read.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new ComparisonResultBinder() };
            try
            {
                return formatter.Deserialize( ms ) as ComparisonResultV1;
            }
            catch( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Not set by ToBytes or FromBytes; the caller fills it in.
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// items which were found in the initial profile, but are no longer exist
        /// </summary>
        public List<ProfileInfoItem> ItemsGone { get; set; }

        /// <summary>
        /// items which were not found in initial profile, but now there are
        /// </summary>
        public List<ProfileInfoItem> ItemsAppeared { get; set; }

        /// <summary>
        /// Uses no binder; the output contains only the types FromBytes allows, as long as the
        /// fields keep those types.
        /// </summary>
        public byte[] ToBytes()
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ms, this);
            return ms.ToArray();
        }

        /// <summary>
        /// Allows only the types that make up a comparison result to be deserialized
        /// </summary>
        private sealed class ComparisonResultBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Unresolvable names give null, which matches no allowed type and so throws.
                Type type = Type.GetType($"{typeName}, {assemblyName}");

                if (type == typeof(ComparisonResultV1) ||
                    type == typeof(ProfileInfoItem) ||
                    type == typeof(List<ProfileInfoItem>) ||
                    type == typeof(ProfileInfoItem[]))
                {
                    return type;
                }

                throw new SerializationException($"Type '{typeName}' is not allowed");
            }
        }
    }

    [Serializable]
    public class ProfileInfoItem
    {
        /// <summary>
        /// NonSerialized has no effect on a const, which is never serialized anyway.
        /// </summary>
        [NonSerialized]
        const int SHA256_DIGEST_SIZE = 32;

        const int SNS_PROFILE_ITEM_INFO_FLAG_PROFILEGATHER = 0x0001;
        const int SNS_PROFILE_ITEM_INFO_FLAG_INSTALLERADD = 0x0002;
        const int SNS_PROFILE_ITEM_INFO_FLAG_USERADD = 0x0004;
        

        public string Hash { get; set; }

        public ulong FileSize { get; set; }

        public DateTime AddingTime { get; set; }

        public ushort Flags { get; set; }

        public string FullFileName { get; set; }

        public bool AddedByInstaller
        {
            get
            {
                return ( Flags & SNS_PROFILE_ITEM_INFO_FLAG_INSTALLERADD ) != 0;
            }
        }

        public bool CollectedWithProfile
        {
            get
            {
                return ( Flags & SNS_PROFILE_ITEM_INFO_FLAG_PROFILEGATHER ) != 0;
            }
        }

        public bool AddedByUser
        {
            get
            {
                return ( Flags & SNS_PROFILE_ITEM_INFO_FLAG_USERADD ) != 0;
            }
        }

        public ProfileInfoItem()
        {
        }

        /// <summary>
        /// Reads one fixed-layout record: 32-byte hash, size, FILETIME, flags, a UTF-16 name with
        /// its length in characters, then 2 bytes.
        /// </summary>
        public ProfileInfoItem(BinaryReader br)
        {
            //_profileItemDataBlock32
            byte[] buf = br.ReadBytes(SHA256_DIGEST_SIZE);

            // The hash becomes uppercase hex without dashes: 32 bytes give 64 characters.
            Hash = BitConverter.ToString(buf).Replace("-", "");

            //uint64
            FileSize = br.ReadUInt64();

            //FILETIME, a 64-bit value representing the number of 100-nanosecond 
            //intervals that have elapsed since January 1, 1601
            var ftime = br.ReadInt64();
            
            // FromFileTime converts the value to local time.
            AddingTime = DateTime.FromFileTime(ftime);

            //uint16
            Flags = br.ReadUInt16();

            // uint16
            ushort symbols = br.ReadUInt16();

            //char // quant = symbols
            byte[] buffer = br.ReadBytes(symbols * 2);
            // The length counts UTF-16 units, so 5 characters take 10 bytes.
            FullFileName = Encoding.Unicode.GetString(buffer);

            // Skips the 2-byte terminator after the name so that the next record starts at the
            // right place.
            br.ReadBytes(2);
        }

        public string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(FullFileName))
                    return "";
                try
                {
                    // Path errors from invalid characters fall back to the whole stored name.
                    return Path.GetFileName(FullFileName);
                }
                catch
                {
                    return FullFileName;
                }
            }
        }
        public string FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(FullFileName))
                    return "";
                try
                {
                    // An invalid path gives an empty folder instead of an exception.
                    return Path.GetDirectoryName(FullFileName);
                }
                catch
                {
                    return "";
                }
            }
        }
    }
}

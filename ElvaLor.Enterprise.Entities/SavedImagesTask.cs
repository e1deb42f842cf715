/*
 * Task record for creating or comparing a saved image on a target client, with nullable type,
 * timing, pin flag, state and comparison bytes.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElvaLor.Enterprise.Entities
{
    public class SavedImagesTask
    {
        public enum ProgressStates
        {
            /// <summary>
            /// Each alias below reuses one of these three values.
            /// </summary>
            Started,
            Finished,
            Failed,

            // a task waits for its agent's upload from the start
            InProgress = Started,
            Waiting = Started,
            Success = Finished,
            Interrupted = Failed,
        }

        public enum SavedImagesTaskType
        {
            CreateImage,
            CompareImage,

            /// <summary>
            /// Aliases share values with the two base members, so Create and Default equal
            /// CreateImage and Compare and Local equal CompareImage, and a stored value cannot tell
            /// them apart.
            /// </summary>
            Create = CreateImage,
            Default = CreateImage,
            Compare = CompareImage,
            Local = CompareImage,
        }

        public int   ID           { get; set; }
        public SavedImagesTaskType? TaskType { get; set; }

        public int? ImageID        { get; set; }
        [ForeignKey("ImageID")]
        public virtual SavedImage Image { get; set; }

        public int? TargetClientID { get; set; }
        [ForeignKey("TargetClientID")]
        public virtual Client TargetClient { get; set; }

        public DateTime? StartTime     { get; set; }
        public DateTime? FinishTime    { get; set; }
        public bool?     Pinned        { get; set; }
        public ProgressStates? ProgressState { get; set; }
        public byte[] ComparisonResult { get; set; }
    }
}

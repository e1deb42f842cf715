/*
 * Pairs one SavedImagesTask with the ids of the clients it targets.
 */
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities.Domain;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class SavedImagesTaskDTO
    {
        public SavedImagesTask Task;
        public int[] ClientIds;
    }
}

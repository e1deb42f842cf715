/*
 * Pairs one ClientTask with the ids of the clients it targets.
 */
using ElvaLor.Enterprise.Entities.Domain;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class ClientTaskDTO
    {
        public ClientTask Task;
        public int[] ClientIds;
    }
}

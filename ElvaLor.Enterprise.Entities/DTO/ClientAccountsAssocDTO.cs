/*
 * Holds one Id with separate arrays of ids to add and remove.
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    public class ClientAccountsAssocDTO
    {
        public int Id;
        public int[] toAddId;
        public int[] toRemoveId;
    }
}

/*
 * The kind of work one Download entry asks for; Update means downloading a file.
 */
namespace RENRELOR
{
    public enum OperationType
    {
        Update = 0,
        FileDeletion = 1,
        DirectoryDeletion = 2,
        DirectoryCreation = 3
    }
}

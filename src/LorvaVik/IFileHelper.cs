/*
 * Declares file operations: getting the document path and clearing a document or the directory.
 */
namespace LorvaVik
{
    
    public interface IFileHelper
    {
        string GetDocumentPath();
        bool ClearDoc(string Path);
        bool ClearDir();

    }
}

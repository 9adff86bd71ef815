/*
 * File operations keyed by file name, with separate write and path methods for a downloads
 * location. Implementations decide where each name resolves, and the delete and existence checks
 * report their result as booleans.
 */
namespace SellerApp.Code.Service
{
    public interface IFileSystemService
    {
        void WriteAllTextToFile(string fileName, string text);

        string ReadAllTextFromFile(string fileName);

        void WriteAllBytesToFile(string fileName, byte[] bytes);

        void WriteAllBytesToFileInDownloads(string filename, byte[] bytes);

        bool DeleteTextFile(string fileName);

        bool FileExists(string fileName);

        bool IsFileDownloaded(string fileName);

        string GetCompleteFilePath(string fileName);

        string GetCompleteFileDownloadPath(string fileName);
    }
}

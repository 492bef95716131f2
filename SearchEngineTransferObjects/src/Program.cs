/*
 * Supplies an empty entry point that does nothing when run.
 */
namespace SearchEngine_TransferObjects
{
    class Program
    {
        static void Main(string[] args)
        {
        }
    }
}

/*
 * Outcome codes for file operations; OK is 0, the default value.
 */
namespace EnvironmentVariables
{
    public enum FileOperationResult { OK, ALREADY_EXISTS, SRC_NOT_FOUND, FAILED };
}

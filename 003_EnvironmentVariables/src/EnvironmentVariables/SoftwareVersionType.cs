namespace EnvironmentVariables
{
    public enum SoftwareVersionType
    {
        /// <summary>
        /// After HOME the values count up, from ENTERPRISE_VIEWER at 1 to ADMIN at 5.
        /// </summary>
        DEMO = -1, 
        HOME = 0,
        ENTERPRISE_VIEWER,
        ENTERPRISE_TEST,
        ENTERPRISE,
        PROFESSIONAL,
        ULTIMATE,
        ADMIN
    }
}

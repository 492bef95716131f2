using System;

namespace GenesisGlobal
{
    /// <summary>
    /// The library generation's program-wide parameters; experiments listen for their changes.
    /// </summary>
    public class GlobalParameter
    {
        private static readonly GlobalParameter instance = new GlobalParameter();

        public event EventHandler<GlobalParemeterChangedEventArgs> GlobalParameterChanged;

        public static GlobalParameter getInstance()
        {
            return instance;
        }
    }
}

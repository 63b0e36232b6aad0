namespace MsgPack
{
    namespace Compiler
    {
        /// <summary>
        /// Variable type.
        /// </summary>
        public enum VariableType
        {
            /// <summary>
            /// Local.
            /// </summary>
            Local,

            /// <summary>
            /// Argument.
            /// </summary>
            Arg
        }
    }
}//msgpack

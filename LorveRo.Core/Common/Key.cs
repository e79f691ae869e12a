namespace LorveRo.Core.Common
{
    public partial class Key
    {
        /// <summary>
        /// Public parameterless constructor with an empty body, enabling plain new Key()
        /// construction.
        /// </summary>
        public Key()
        { }




    }
}

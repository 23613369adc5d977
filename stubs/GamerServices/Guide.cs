// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide, which MonoGame does not have.
// The guide is the console's sign-in overlay; here it is never visible unless a test sets it.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Whether the guide overlay is showing. Always false when the game runs on its own.
        /// </summary>
        public static bool IsVisible { get; set; }
    }
}

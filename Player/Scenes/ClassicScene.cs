// The classic scene (the older authoring flow of the root folder).
namespace Player
{
    public partial class Scene
    {
        private void BuildClassic()
        {
        }
    }
}

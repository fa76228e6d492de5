// The VR player scene.
namespace Player
{
    public partial class Scene
    {
        private void BuildVr()
        {
        }
    }
}

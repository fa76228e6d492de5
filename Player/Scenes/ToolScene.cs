// The tool scene (the Tool namespace's authoring flow).
namespace Player
{
    public partial class Scene
    {
        private void BuildTool()
        {
        }
    }
}

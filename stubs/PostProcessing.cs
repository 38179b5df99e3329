// Stand-in for Unity's post-processing stack v1 profile: the models and settings that the game
// switches; there is no renderer here to apply them.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class MotionBlurModel : PostProcessingModel
    {
    }

    public class AntialiasingModel : PostProcessingModel
    {
    }

    public class ScreenSpaceReflectionModel : PostProcessingModel
    {
        public enum SSRReflectionBlendType { PhysicallyBased, Additive }

        public struct ReflectionSettings
        {
            public SSRReflectionBlendType blendType;
            public float maxDistance;
            public int iterationCount;
            public int stepSize;
        }

        public struct Settings
        {
            public ReflectionSettings reflection;
        }

        public Settings settings;
    }

    public class DepthOfFieldModel : PostProcessingModel
    {
        public struct Settings
        {
            public float aperture;
        }

        public Settings settings;
    }

    /// <summary>
    /// Here it derives straight from Object and is made with new, whereas the stack's profile is a
    /// ScriptableObject asset.
    /// </summary>
    public class PostProcessingProfile : Object
    {
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }
}

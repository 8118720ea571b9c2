// Stand-in for Android.Runtime's GeneratedEnumAttribute, which marks an enum parameter bound from Java.
namespace Android.Runtime
{
    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : System.Attribute
    {
    }
}

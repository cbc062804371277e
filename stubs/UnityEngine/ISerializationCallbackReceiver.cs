// Engine stand-in (not the real engine): additions for the UI library stand-in.
namespace UnityEngine
{
	/// <summary>Told after a copy is made (Instantiate), as after deserialization: a copy keeps only what would be serialized.</summary>
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}

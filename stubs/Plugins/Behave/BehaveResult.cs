// Stands in for the Behave runtime's node result enum.
namespace Behave.Runtime
{
	public enum BehaveResult
	{
		Running,
		Success,
		Failure
	}
}

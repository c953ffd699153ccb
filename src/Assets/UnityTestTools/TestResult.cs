namespace UnityTest
{
	public class TestResult
	{
	}
}

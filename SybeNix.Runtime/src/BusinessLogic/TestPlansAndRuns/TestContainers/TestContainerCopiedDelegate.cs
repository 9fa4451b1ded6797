/*
 * Callback that receives the source test container and the new copy made from it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
	public delegate void TestContainerCopiedDelegate(TestContainer copiedFromTestContainer,
		TestContainer newlyCopiedTestContainer);
}

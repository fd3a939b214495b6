/*
 * Checks that starting the BackToMenuLoader scene loads gameStartMenu as the next scene.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoaderTests
{
	[Fact]
	public void BackToMenuLoaderGoesOnToTheMenu()
	{
		Session s = new Session(Path.GetTempFileName(), 1);
		s.Start("BackToMenuLoader");
		Assert.Equal(new[] { "scene BackToMenuLoader", "scene gameStartMenu" }, s.Lines.GetRange(0, 2));
	}
}

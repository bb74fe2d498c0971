using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class ScrollRulesTests
	{
		[Fact]
		public void SpeedQueueKeepsOnlyTheNewestSamples()
		{
			// CameraScroll averages its fling speed over the last frames kept in this queue.
			var queue = new LimitedQueue<float>(3);
			foreach (float speed in new[] { 1f, 2f, 3f, 4f, 5f })
				queue.Enqueue(speed);
			Assert.Equal(new[] { 3f, 4f, 5f }, queue.ToArray());
		}
	}
}

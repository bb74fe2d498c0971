/*
 * Queue whose Enqueue first drops oldest items so Count stays within the limit.
 */
using System.Collections.Generic;

public class LimitedQueue<T> : Queue<T> {
	private int _limit;
	public LimitedQueue(int limit) : base(limit) {
		_limit = limit;
	}

	public new void Enqueue(T item) {
		while (this.Count >= _limit) {
			this.Dequeue();
		}
		base.Enqueue(item);
	}
}

/*
 * Contract for applying to a skeleton between lastTime and time, given events and alpha.
 */
using System.Collections.Generic;

namespace Spine {
	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, List<Event> events, float alpha);
	}
}

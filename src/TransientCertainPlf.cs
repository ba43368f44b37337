/*
 * Holds a piecewise-linear function as points in a SortedList keyed by x, so index order is x
 * order. addPoint replaces the y of a repeated x, and getYatX interpolates between neighbouring
 * points and clamps outside their range.
 */
using System.Collections;
namespace OrderElicitation
{
	public class TransientCertainPlf: CertainPlfInfo
	{			
		public double getX(int ix)
		{
			return (double) vals.GetKey(ix);
		}

		public double getY(int ix)
		{
			return (double) vals.GetValueList()[ix];
		}
		
		public double getYatX(double x)
		{
			if (vals.ContainsKey(x))
				return (double) vals[x];
			if (vals.Count == 1)
				return getY(0);

			if(x <= getX(0))
				return getY(0);
			if(x >= getX(vals.Count-1))
				return getY(vals.Count-1);
			else {
				int i = 1;
				while(getX(i) < x)
					i++;
				
				int j = i-1;
				double x1 = getX(j);
				double x2 = getX(i);
				double y1 = getY(j);
				double y2 = getY(i);
				// Points (0,0) and (10,5) at x=4 give slope 0.5, intercept 0 and result 2.
				double slope = (y2-y1)/(x2-x1);
				double intercept = y1-slope*x1;
				return slope*x+intercept;
			}
		}

		#region CertainPlfInfo Members

		public int Size
		{
			get {
				return vals.Count;
			}
		}
		
		public void addPoint(double x, double y) {
			vals[x] = y;
		}

		private SortedList vals = new SortedList();
		#endregion


	}
}

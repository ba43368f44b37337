/*
 * Helpers that turn a VendorsInfo's resource functions into per-service data for question
 * generation. getAllServices groups the functions by service name, and unifyServices merges each
 * multi-instance group into one score PLF; getCostPenalty and getServiceCost read costs off the
 * PLFs. Merged functions are TransientResourceFunction wrappers around TransientCertainPlf points,
 * keeping the first instance's event id, service and cost PLF.
 */
using System;
using System.Collections;

namespace OrderElicitation
{
	/// <summary>
	/// This class provides methods for simplifying the generation of questions based on the state of vendor data;
	/// </summary>
	public class VendorsInfoUtils
	{
		/// <summary>
		/// Writes each point as index:: (x,y) to standard error.
		/// </summary>
		public static void dumpPlf(CertainPlfInfo plf) {
			for(int i = 0; i < plf.Size; i++)
				Console.Error.WriteLine(i + ":: (" + plf.getX(i) + "," + plf.getY(i) + ")");
		}

		public static Hashtable unifyServices(Hashtable allFunctions) {
			Hashtable returnHashtable = new Hashtable(allFunctions.Count);
			ICollection functionNames = allFunctions.Keys;

			foreach(string functionName in functionNames) {
				ArrayList functionInstanceList = (ArrayList) allFunctions[functionName];
				// A service with one instance is kept as is, without the running-max step.
				if (functionInstanceList.Count == 1) {
					returnHashtable.Add(functionName,functionInstanceList[0]);
					continue;
				}
				ArrayList newResourceFunctions = new ArrayList();
				ArrayList upperBounds = new ArrayList();
				for(int i = 0; i < functionInstanceList.Count; i++) {
					ResourceFunctionInfo rfi = (ResourceFunctionInfo) functionInstanceList[i];
					CertainPlfInfo cfi = rfi.ScorePlf;
					
					// Samples the score at integer x from 0 to the last x and keeps only points
					// where it rises above all earlier samples; between them the PLF interpolates.
					// Samples 0.1, 0.3, 0.2 and 0.5 keep x 0, 1 and 3.
					TransientCertainPlf runningMax = new TransientCertainPlf();
					double maxScore = Double.MinValue;
					int upperBoundX = (int) cfi.getX(cfi.Size-1);
					upperBounds.Insert(i,upperBoundX);
					for(int j = 0; j < (upperBoundX+1); j++) {
						double newMax = cfi.getYatX(j);
						if (maxScore < newMax) {
							maxScore = newMax;
							runningMax.addPoint(j,newMax);
						}
					}
					newResourceFunctions.Add(replaceScoreFn(rfi,runningMax));
				}

				bool done = false;
				ArrayList currentIndexes = new ArrayList(newResourceFunctions.Count);
				fillWithZeros(currentIndexes);

				TransientCertainPlf outputPlf = new TransientCertainPlf();
				double outputX = 0;
				// Each step advances the function with the largest gain to its next x, with ties
				// going to the lower index. It appends a point one x further, with y raised by
				// that gain and capped at 1. Gains A 0.4, 0.1 and B 0.3, 0.3, both starting at 0,
				// give y 0.4, 0.7, 1.0, then 1.1 capped to 1.
				while(!done) {
					int newIx = -1;
					double bestY = -1;
					double maxDelta = Double.MinValue;
					int bestFunction = -1;
					done = true;
					for(int i = 0; i < newResourceFunctions.Count; i++) {
						CertainPlfInfo score = ((ResourceFunctionInfo) newResourceFunctions[i]).ScorePlf;
						int index = (int) currentIndexes[i];
					
						if(index < (int) upperBounds[i])
							done = false;
						else
							continue;

						double delta = score.getYatX(index+1)-score.getYatX(index);

						if (delta > maxDelta) {
							maxDelta = delta;
							bestFunction = i;
							newIx = index+1;
							if (outputPlf.Size == 0)
								bestY = score.getYatX(index) + delta;
							else
								bestY = outputPlf.getY(outputPlf.Size-1) + delta;
						}
					}
					// no new rfi has changed
					if(bestFunction == -1) {
						done = true;
						continue;
					}
					currentIndexes[bestFunction] = newIx;

					outputX = outputX + 1;
					bestY = Math.Min(1,bestY);
					outputPlf.addPoint(outputX,bestY);
				}//new unified PLF
				// The merged score starts at x 1, not 0, and takes its other fields from the
				// group's first instance.
				returnHashtable.Add(functionName,replaceScoreFn(((ResourceFunctionInfo) functionInstanceList[0]),unifySegments(outputPlf)));
			}


			return returnHashtable;
		}

		/// <summary>
		/// Keeps the first point, each point where the slope changes and the last point; the input
		/// needs at least two points.
		/// </summary>
		private static CertainPlfInfo unifySegments(CertainPlfInfo inputFn) {

			TransientCertainPlf outputFn = new TransientCertainPlf();
			
			outputFn.addPoint(inputFn.getX(0),inputFn.getY(0));
			
			double previousDelta = inputFn.getY(1) - inputFn.getY(0);
			
			for(int i = 0; i < inputFn.Size-1; i++) {
				double delta = inputFn.getY(i+1)-inputFn.getY(i);
				// y values 0, 1, 2 and 2.5 give gains 1, 1 and 0.5, so the point at index 2 is
				// kept, leaving x0, x2 and x3.
				if(delta != previousDelta) {
					outputFn.addPoint(inputFn.getX(i),inputFn.getY(i));
					previousDelta = delta;
				}
			}
			outputFn.addPoint(inputFn.getX(inputFn.Size-1),inputFn.getY(inputFn.Size-1));

			return outputFn;
		}

		private static ResourceFunctionInfo replaceScoreFn(ResourceFunctionInfo oldRFn, CertainPlfInfo newScore) {
			return new TransientResourceFunction(oldRFn.EventId,oldRFn.Service,newScore,oldRFn.CostPlf);
		}

		private static void fillWithZeros(ArrayList al) {
			// Relies on al having been created empty with the wanted capacity; each slot up to
			// Capacity becomes 0.
			for(int i = 0; i < al.Capacity; i++)
				if (al.Count <= i || al[i] == null)
					al.Insert(i,0);
				else
					al[i] = 0;
		}

		/// <summary>
		/// Returns the weighted change in the overall cost function when increment is added to
		/// TotalInitialCost. Weight 2, with y 10 at 100 and 16 at 150, and increment 50 give
		/// 2*16-2*10 = 12.
		/// </summary>
		public static double getCostPenalty(VendorsInfo vi, double increment) {
			CertainPlfInfo cfi = vi.CostFunction; 
			double costWt = vi.CostFunctionWeight;
			double initialCost = Double.Parse(vi.TotalInitialCost);
			double costWithoutUpgrade = costWt*cfi.getYatX(increment+initialCost);
			double originalCost = costWt*cfi.getYatX(initialCost);
			double costPenalty = costWithoutUpgrade-originalCost;
			return costPenalty; 
		}

		public static double getServiceCost(VendorsInfo vi, string serviceName) {
			// Stays -1 when no function has the service; with several, the last one's cost at x=1
			// wins.
			double serviceCost = -1;
			foreach(ResourceFunctionInfo rfi in vi.ResourceFunctions) {
				string serviceNameForInstance = rfi.Service;
				if (serviceNameForInstance.Equals(serviceName))
					serviceCost = rfi.CostPlf.getYatX(1);
			}

			return serviceCost;
		}


		/// <summary>
		/// Lists keep ResourceFunctions order, so the first instance of each group is the first
		/// function with that service.
		/// </summary>
		public static Hashtable getAllServices(VendorsInfo vi) {
			Hashtable allServices = new Hashtable();

			foreach(ResourceFunctionInfo rfi in vi.ResourceFunctions) {
				string functionName = rfi.Service;
				ArrayList instancesVector = (ArrayList) allServices[functionName];
				if (instancesVector == null) {
					instancesVector = new ArrayList();
					allServices[functionName] = instancesVector;
				}
				instancesVector.Add(rfi);
			}
			return allServices;
		}
	}
	
}

/// <summary>
/// Holds one computer opponent's build plan as arrays: each target array pairs by index with its
/// time array, productionTree lists building names in order, and unitPreferences holds fractions
/// that sum to 1 in Initializer's plans; the constructor stores the given arrays as they are.
/// </summary>
public class AIProductionInfo {

	public int[] armyLimitTarget, armyLimitTime;
	public int[] goldExtractionTarget, goldExtractionTime;
	public string[] productionTree;
	public float[] unitPreferences;
	public int[] woodExtractionTarget, woodExtractionTime;

	public AIProductionInfo(int[] armyLimitTarget, int[] armyLimitTime, int[] goldExtractionTarget, int[] goldExtractionTime, string[] productionTree, float[] unitPreferences, int[] woodExtractionTarget, int[] woodExtractionTime) {
		this.armyLimitTarget = armyLimitTarget;
		this.armyLimitTime = armyLimitTime;
		this.goldExtractionTarget = goldExtractionTarget;
		this.goldExtractionTime = goldExtractionTime;
		this.productionTree = productionTree;
		this.unitPreferences = unitPreferences;
		this.woodExtractionTarget = woodExtractionTarget;
		this.woodExtractionTime = woodExtractionTime;
	}

}

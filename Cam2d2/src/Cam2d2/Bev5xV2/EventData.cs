namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Names of the events' option texts (Event3d5x.GetEventName); the texts themselves are not in
	/// the sources.
	/// </summary>
	public enum EventData
	{
		GuppyTuner_Adjust_Height_, GuppyTuner_750mm__30_, GuppyTuner_1000mm__40_, GuppyTuner_1250mm__50_,
		GuppyTuner_1500mm__60_, GuppyTuner_1750mm__70_, GuppyTuner_2000mm__80_, GuppyTuner_2250mm__90_,
		GuppyTuner_2500mm__100_, GuppyTuner_2750mm__110_, GuppyTuner_3000mm__120_, GuppyTuner_Exact_Height_,
		GuppyTuner_Max_Height
	}
}

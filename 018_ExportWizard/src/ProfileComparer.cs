/*
 * Orders params by the index that Profile.GetPipelineIndex returns for each key, so sorting
 * follows the profile's pipeline order.
 */
using ExportUtils;
using System.Collections.Generic;
using ExportConfigRunner;

namespace ExportWizard
{
public class ProfileComparer : IComparer<Param>
{
	private Profile _profile;
	
	public ProfileComparer(Profile profile)
	{
		_profile = profile;
	}
	
	public int Compare(Param x, Param y)
    {
    	int xInd = _profile.GetPipelineIndex(x.Key);
    	int yInd = _profile.GetPipelineIndex(y.Key);
    	
    	return xInd - yInd;
    }
}
}

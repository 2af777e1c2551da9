// Stand-in for the AWS SDK for Unity: CognitoAWSCredentials, the identity the analytics client signs in
// with.
namespace Amazon.CognitoIdentity
{
	/// <summary>
	/// Nothing reads the credentials: the analytics stand-in sends nothing anywhere.
	/// </summary>
	public class CognitoAWSCredentials
	{
		public CognitoAWSCredentials(string accountId, string identityPoolId, string unAuthRoleArn, string authRoleArn, RegionEndpoint region)
		{
		}
	}
}

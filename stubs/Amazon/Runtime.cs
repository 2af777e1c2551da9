// Stand-in for the AWS SDK for Unity: the Amazon.Runtime types that the game's
// IAmazonMobileAnalytics interface names (src/Amazon/MobileAnalytics). Nothing implements that
// interface, so they carry no members.
namespace Amazon.Runtime
{
	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

	public class AmazonServiceResult<TRequest, TResponse>
	{
	}

	public class AsyncOptions
	{
	}
}

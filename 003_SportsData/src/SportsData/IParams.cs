namespace SportsData
{
  public static partial class TransformApi {
    /// <summary>
    /// Marks the input and result types of the transforms: what a transform is called with is
    /// recorded in the transaction and sent to the server, which replays the transform with it.
    /// </summary>
    public interface IParams {
    }
  }
}

/// <summary>
/// Base for all models: a string identifier that can be read and set.
/// </summary>
public interface IModel
{
	string Id { get; set; }
}

/// <summary>
/// Contract with a single Confirm method that an implementer provides.
/// </summary>
public interface ConfirmationScreenManagerDelegate
{
	void Confirm();
}

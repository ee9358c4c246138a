/*
 * Declares one call that sends mail to a recipient with a subject and returns a bool.
 */
namespace IndustryReferences
{
    public interface IMailComposer
    {
        bool SendMail(string recipient, string subject);
    }
}

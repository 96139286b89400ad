namespace Domain.interfaces
{
    public interface IPesagensUploader
    {
        void ProcessaPesagens(object state);
    }
}

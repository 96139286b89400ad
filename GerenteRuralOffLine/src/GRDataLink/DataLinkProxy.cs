using Domain.interfaces;

namespace GRDataLink
{
    public static class DataLinkProxy
    {
        public static IPesagensUploader PesagensUploader { get; set; }
    }
}

namespace PelnoRel
{
    internal enum CertificatePurpose
    {
        All,
        HTTPS
    }
    internal enum EnsureCertificateResult
    {
        Succeeded = 1,
        ValidCertificatePresent,
        ErrorCreatingTheCertificate,
        ErrorSavingTheCertificateIntoTheCurrentUserPersonalStore,
        ErrorExportingTheCertificate,
        FailedToTrustTheCertificate,
        UserCancelledTrustStep
    }
}

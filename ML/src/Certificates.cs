namespace ML
{
    public static class Certificates
    {
        /// <summary>
        /// The id under which a developer's signature is stored in a published project.
        /// </summary>
        public const string SignatureId = "ML.DeveloperSignature";
    }
}

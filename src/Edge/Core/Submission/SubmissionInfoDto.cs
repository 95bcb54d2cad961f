namespace Edge.Core.Submission
{
    /// <summary>
    /// 申請情報管理クラス
    /// </summary>
    public class SubmissionInfoDto
    {

        /// <summary>
        /// エラー発生フラグ
        /// </summary>

        public bool HasError { get; set; }

        /// <summary>
        /// 申請機能有効フラグ
        /// </summary>
        public bool EnableSubmission { get; set; }

        /// <summary>
        /// APIサーバードメイン名
        /// </summary>
        public string ApServerDomainName { get; set; }
        /// <summary>
        /// メディアサーバードメイン名
        /// </summary>
        public string MediaServerDomainName { get; set; }
    }
}

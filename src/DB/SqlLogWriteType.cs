namespace SyveZo.DB
{
    /// <summary>
    /// SQL 로그 기록 방식 (NONE 이 기본값: 기록 안함)
    /// </summary>
    public enum SqlLogWriteType
    {
        NONE = 0,
        FULL_LOG = 1,   // 전체 쿼리 기록
        SLOW_LOG = 2    // 기준시간을 넘는 느린 쿼리만 기록
    }
}

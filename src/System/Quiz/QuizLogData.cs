/// <summary>
/// 回答したクイズの記録(正解率集計・得意ジャンル用としてサーバーへ送る).
/// </summary>
public class QuizLogData
{
	public int userId;
	public int quizId;
	public int quizType;
	public int genreId;
	//!< 0:不正解 1:正解.
	public int result;

	public QuizLogData(int userId, int quizId, int quizType, int genreId, int result)
	{
		this.userId = userId;
		this.quizId = quizId;
		this.quizType = quizType;
		this.genreId = genreId;
		this.result = result;
	}
}

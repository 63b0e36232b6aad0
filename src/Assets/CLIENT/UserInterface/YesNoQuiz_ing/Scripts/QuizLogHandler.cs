/*
 * Singleton that gathers Application.LogCallback handlers into one private delegate through the
 * handlers event.
 */
using UnityEngine;

//ログハンドラー
public class QuizLogHandler : EL_Singleton<QuizLogHandler>
{
    private Application.LogCallback logCallback;
    public event Application.LogCallback handlers
    {
        add
        {
            // Adding to a null field starts the delegate chain.
            this.logCallback += value;
        }
        remove
        {
            this.logCallback -= value;
        }
    }

    protected override void Initialize()
    {

    }
}

/*
 * Declares an empty serializable class with no fields or behavior.
 */
using System;

[Serializable]
public class MultiAnswerQuizData
{
}

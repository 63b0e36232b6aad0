public class Native { }
